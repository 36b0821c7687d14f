/*
 * Contact edit page code-behind that builds its XAML components and filters a list of strings by
 * case-insensitive substring match, using current-culture rules.
 */
using System;
using System.Linq;
using eBill.Forms.BasePages;

namespace eBill.Forms.Contacts
{
    public partial class UpsertContactPage : BasePage
    {
        public UpsertContactPage()
        {
            InitializeComponent();
             
        }

        public System.Collections.IEnumerable FilterStates(string filter, System.Collections.IEnumerable enumerable)
        {
            // Every item must be a string, or the cast throws while the result is enumerated.
            return enumerable.Cast<string>().Where(i => i.IndexOf(filter, StringComparison.CurrentCultureIgnoreCase) >= 0);
        }

       
    }
}
