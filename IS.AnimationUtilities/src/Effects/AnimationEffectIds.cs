namespace IS.AnimationUtilities.Effects
{
    /// <summary>
    /// Animation effect identifiers.
    /// </summary>
    public static class AnimationEffectIds
    {
        /// <summary>
        /// The resolution group.
        /// </summary>
        public const string ResolutionGroup = "RaltaTix";

        /// <summary>
        /// Make the specified name.
        /// </summary>
        /// <returns>The make.</returns>
        /// <param name="effectName">Effect name.</param>
        static string MakeId(string effectName) => $"{ResolutionGroup}.{effectName}";

        /// <summary>
        /// Tap Feedback Effect ID.
        /// </summary>
        public static string TapFeedback => MakeId(nameof(TapFeedbackEffect));
    }
}
