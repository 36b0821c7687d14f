using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace IS.Licensing
{
    public class LicenseGroup : IEnumerable<LibraryWrapper>
    {
        #region impl IEnumerable
        public IEnumerator<LibraryWrapper> GetEnumerator()  => Libraries.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator()             => Libraries.GetEnumerator();
        #endregion
        public static IReadOnlyList<LicenseGroup> FromLibraries(IList<LibraryWrapper> libraries)
        {
            // One incomplete entry rejects the whole list. The message names each offending
            // library on its own line, so no group is ever built around an empty license type.
            var missingInfo = libraries.Where(l => string.IsNullOrEmpty(l.LicenseType) || string.IsNullOrEmpty(l.Copyright)).ToList();
            if (missingInfo.Any())
            {
                var missingInfoLibs = string.Join(Environment.NewLine, missingInfo.Select(x => x.Name));
                throw new ArgumentException($"The following libraries are missing LicenseType or Copyright information:{Environment.NewLine}{missingInfoLibs}");
            }
            return libraries.GroupBy(l => l.LicenseType)
                            .Select(group => new LicenseGroup
                                                {
                                                    LicenseType = group.Key,
                                                    Libraries = group.OrderBy(l => l.Name).ToList()
                                                }
                                   )
                            .OrderBy(l => l.LicenseType)
                            .ToList();
        }

        public string LicenseType { get; private set; }
        public IReadOnlyList<LibraryWrapper> Libraries { get; private set; }

        /// <summary>
        /// Starting with an empty list means a group created outside FromLibraries enumerates as
        /// empty instead of throwing.
        /// </summary>
        public LicenseGroup()
        {
            Libraries = new List<LibraryWrapper>();
        }
    }
}
