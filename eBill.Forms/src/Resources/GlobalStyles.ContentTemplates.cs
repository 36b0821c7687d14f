/*
 * Builds the visual trees for two control templates kept in the GlobalStyles dictionary, a margin
 * wrapper and a bubble-shaped frame. Each LoadDataTemplate call returns a fresh tree whose
 * ContentPresenter shows the templated control's content. BubbleFrameTemplate reads colors and a
 * style from root, so root must be set before its tree is built.
 */
using global::Xamarin.Forms;

namespace eBill.Forms.Resources
{
    public partial class GlobalStyles : ResourceDictionary
    {
        private sealed partial class MarginContentTemplate
        {
            internal object LoadDataTemplate()
            {
                // Puts a 20-unit margin on all four sides of the presented content.
                return new ContentView
                {
                    Margin = new Thickness(20.0),
                    Content = new ContentPresenter()
                };
            }
        }

        private sealed class BubbleFrameTemplate
        {
            internal object[] parentValues;
            internal GlobalStyles root;

            public BubbleFrameTemplate()
            {
            }

            internal object LoadDataTemplate()
            {
                var frame = new Frame
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                // Padding follows the templated control's own Padding value.
                frame.SetBinding(Layout.PaddingProperty, new TemplateBinding("Padding"));
                frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");
                // The border uses HeaderColor in the light theme and DarkHeaderColor in the dark
                // theme.
                frame.SetOnAppTheme<object>(Frame.BorderColorProperty, root["HeaderColor"], root["DarkHeaderColor"]);
                frame.HasShadow = true;
                frame.IsClippedToBounds = true;
                // Values set directly on the frame above take precedence over this style's
                // setters.
                frame.Style = (Style)root["BubbleFrame"];
                frame.Content = new ContentPresenter();
                return frame;
            }
        }

        private sealed partial class AnonymousTemplate
        {
            internal object[] parentValues;
            internal GlobalStyles root;

            public AnonymousTemplate()
            {
            }
        }
    }
}
