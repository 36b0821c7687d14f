/*
 * Shared attach and detach logic for the attached effect properties. Each property's change
 * handler passes the element, a flag and a full effect name. The flag chooses between adding the
 * resolved effect and removing the matching one. Null elements and elements that are not an
 * IElementController are left unchanged.
 */
namespace eBill.Forms.Effects
{
    using global::Xamarin.Forms;
    using System.Linq;

    public static class ViewEffects
    {
        public const string EffectRouter = "BrimeLia";

        internal static void OnEffectAttachRequested(Element view, bool shouldAttach, string effectId)
        {
            if (view != null)
            {
                if (shouldAttach)
                {
                    AttachEffect(view, effectId);
                }
                else
                {
                    DetachEffect(view, effectId);
                }
            }
        }

        private static void AttachEffect(Element view, string effectId)
        {
            if (view is IElementController controller)
            {
                // The EffectIsAttached check stops repeated true values from adding a second copy
                // of the same effect.
                if (controller.EffectIsAttached(effectId) == false)
                {
                    view.Effects.Add(Effect.Resolve(effectId));
                }
            }
        }

        private static void DetachEffect(Element view, string effectId)
        {
            if (view is IElementController controller)
            {
                if (controller.EffectIsAttached(effectId) == true)
                {
                    // The match is by ResolveId rather than by instance, because a fresh
                    // Effect.Resolve result is a different object from the effect added earlier.
                    var toRemove = view.Effects.FirstOrDefault(e => e.ResolveId == Effect.Resolve(effectId).ResolveId);

                    if (toRemove != null)
                    {
                        view.Effects.Remove(toRemove);
                    }
                }
            }
        }
    }
}
