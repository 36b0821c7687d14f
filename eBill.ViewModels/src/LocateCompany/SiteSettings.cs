/*
 * Defines a store message that carries a list of style guide themes for the site settings.
 */
using static eBill.Models.StyleGuide;
using RaltaTix.Functional;
using RaltaTix.Redux;

namespace eBill.ViewModels.LocateCompany
{
  public static class SiteSettings
  {
    public class Msg : IMsg
    {
      public Lst<Theme> Themes { get; }

      public Msg(Lst<Theme> themes)
      {
        Themes = themes;
      }
    }
  }
}
