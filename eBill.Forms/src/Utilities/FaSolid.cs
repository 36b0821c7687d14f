/*
 * Maps readable icon names to the one-character strings that draw each icon when a label uses the
 * fa-solid font. The constants hold no logic and are read wherever an icon glyph is needed.
 */
namespace eBill.Forms.Utilities
{
    /// <summary>
    /// Glyphs of the Font Awesome 5 solid font (alias fa-solid) that FontResources names.
    /// </summary>
    public static class FaSolid
    {
        /// <summary>
        /// Each value is a single character. It shows as the named icon only in a control whose
        /// font is the fa-solid family, and as an unknown or blank character in any other font.
        /// </summary>
        public const string AddressBook = "\uf2b9";
        /// <summary>
        /// These are const fields, so their values are copied into each assembly that uses them at
        /// build time. A changed value takes effect there only after that assembly is rebuilt.
        /// </summary>
        public const string Briefcase = "\uf0b1";
        public const string CalendarAlt = "\uf073";
        public const string Certificate = "\uf0a3";
        public const string ChartBar = "\uf080";
        public const string Check = "\uf00c";
        public const string CheckCircle = "\uf058";
        public const string ChevronCircleDown = "\uf13a";
        public const string ChevronCircleUp = "\uf139";
        public const string ChevronDown = "\uf078";
        public const string ChevronRight = "\uf054";
        public const string Circle = "\uf111";
        public const string City = "\uf64f";
        public const string ClipboardList = "\uf46d";
        public const string Cog = "\uf013";
        public const string CreditCard = "\uf09d";
        public const string DollarSign = "\uf155";
        public const string Edit = "\uf044";
        public const string EllipsisH = "\uf141";
        public const string Envelope = "\uf0e0";
        public const string ExclamationCircle = "\uf06a";
        public const string ExclamationTriangle = "\uf071";
        public const string ExternalLinkSquareAlt = "\uf360";
        public const string FileInvoice = "\uf570";
        public const string FileInvoiceDollar = "\uf571";
        public const string FunnelDollar = "\uf662";
        public const string Home = "\uf015";
        public const string HouseUser = "\ue065";
        public const string IdCard = "\uf2c2";
        public const string InfoCircle = "\uf05a";
        public const string Key = "\uf084";
        public const string LocationArrow = "\uf124";
        public const string Lock = "\uf023";
        public const string MapMarkerAlt = "\uf3c5";
        /// <summary>
        /// Palette and Pallet are separate icons with nearly identical names, so pick by name with
        /// care.
        /// </summary>
        public const string Palette = "\uf53f";
        public const string Pallet = "\uf482";
        public const string Phone = "\uf095";
        public const string Plus = "\uf067";
        public const string PowerOff = "\uf011";
        public const string QuestionCircle = "\uf059";
        public const string SignOutAlt = "\uf2f5";
        /// <summary>
        /// Sync and SyncAlt are two distinct glyphs, and callers choose the one that matches the
        /// design.
        /// </summary>
        public const string Sync = "\uf021";
        public const string SyncAlt = "\uf2f1";
        public const string Tools = "\uf7d9";
        public const string Trash = "\uf1f8";
        public const string User = "\uf007";
        public const string UserLock = "\uf502";
        public const string Wifi = "\uf1eb";
    }
}
