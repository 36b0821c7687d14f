/*
 * Holds one library's license metadata, loaded as a list by Json.NET from a JSON resource embedded
 * in Licensing.ResourceAssembly. Each property setter goes through SetProperty, so every
 * assignment, including those made during deserialization, raises PropertyChanged. GetLicenseFile
 * then turns LicenseType or PackageId into a manifest resource name and returns that license's
 * text, wrapping plain-text custom licenses in HTML paragraphs.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace IS.Licensing
{
    [JsonObject]
    public class LibraryWrapper : INotifyPropertyChanged
    {
        /// <summary>
        /// When LicenseType equals this value, GetLicenseFile looks up the license resource by
        /// PackageId instead of by LicenseType.
        /// </summary>
        public const string CustomLicenseType = "Custom File";

        private string _Name;
        private string _Version;
        private string _Copyright;
        private string _Website;
        private string _PackageId;
        private string _Authors;
        private string _Owners;
        private string _LicenseUrl;
        private string _LicenseType;
        private bool _ManualEntry;

        [JsonRequired]
        public string Name
        {
            get { return _Name; }
            set { SetProperty(ref _Name, value); }
        }
        [JsonRequired]
        public string Version
        {
            get { return _Version; }
            set { SetProperty(ref _Version, value); }
        }
        [JsonRequired]
        public string Copyright
        {
            get { return _Copyright; }
            set { SetProperty(ref _Copyright, value); }
        }
        [JsonRequired]
        public string Website
        {
            get { return _Website; }
            set { SetProperty(ref _Website, value); }
        }

        public string PackageId
        {
            get { return _PackageId; }
            set { SetProperty(ref _PackageId, value); }
        }
        public string Authors
        {
            get { return _Authors; }
            set { SetProperty(ref _Authors, value); }
        }
        public string Owners
        {
            get { return _Owners; }
            set { SetProperty(ref _Owners, value); }
        }
        public string LicenseUrl
        {
            get { return _LicenseUrl; }
            set { SetProperty(ref _LicenseUrl, value); }
        }
        public string LicenseType
        {
            get { return _LicenseType; }
            set { SetProperty(ref _LicenseType, value); }
        }
        public bool ManualEntry
        {
            get { return _ManualEntry; }
            set { SetProperty(ref _ManualEntry, value); }
        }
        [JsonIgnore]
        public bool IsComplete
        {
            get
            {
                // LicenseType only has to be non-empty, so whitespace passes, while the other
                // checked fields need non-whitespace text; Owners, LicenseUrl and ManualEntry play
                // no part.
                return !String.IsNullOrEmpty(LicenseType) && !String.IsNullOrWhiteSpace(Version) && !String.IsNullOrWhiteSpace(Copyright) && !String.IsNullOrWhiteSpace(Authors) && !String.IsNullOrWhiteSpace(Website) && !String.IsNullOrWhiteSpace(Name) && !String.IsNullOrWhiteSpace(PackageId);
            }
        }

        public static IList<LibraryWrapper> LoadFromAssembly()
        {
            // The whole resource is read into one string and deserialized into the list; if the
            // resource is absent the stream is null and the StreamReader constructor throws.
            using (Stream stream = Licensing.ResourceAssembly.GetManifestResourceStream(Licensing.LicenseResourcePath))
            using (StreamReader reader = new StreamReader(stream))
            {
                return JsonConvert.DeserializeObject<List<LibraryWrapper>>(reader.ReadToEnd());
            }
        }

        public string GetLicenseFile()
        {
            string sub_directory = (String.IsNullOrEmpty(Licensing.LicensesDirectory)) ? String.Empty : "." + Licensing.LicensesDirectory;
            var assembly = Licensing.ResourceAssembly;
            // For example, assembly "A" with LicensesDirectory "Lic" gives "A.Lic.", and with an
            // empty directory gives "A."; the Replace collapses a doubled dot, so a directory of
            // ".Lic" still yields "A.Lic.".
            string resource_path = $"{assembly.GetName().Name}{sub_directory}.".Replace("..", ".");
            resource_path += ((LicenseType == CustomLicenseType) ? PackageId : LicenseType) + ".license";
            using (Stream stream = assembly.GetManifestResourceStream(resource_path))
            using (StreamReader reader = new StreamReader(stream))
            {
                string file = reader.ReadToEnd();
                // Custom text not starting with "<" is treated as plain text: "a\r\nb" becomes
                // "<p>a</p><p>b</p>". Only CRLF breaks are split, so lines ending in a bare LF
                // stay in one paragraph.
                if (LicenseType == CustomLicenseType && !file.StartsWith("<"))
                {
                    file = file.Replace("\r\n", "</p><p>");
                    file = "<p>" + file + "</p>";
                }
                return file;
            }

        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The value is stored and the event raised even when it has not changed; CallerMemberName
        /// supplies the name of the calling property.
        /// </summary>
        protected virtual void SetProperty<T>(ref T original, T changedValue, [CallerMemberName] string property = "")
        {
            original = changedValue;
            OnPropertyChanged(property);
        }
    }
}
