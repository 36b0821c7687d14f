/*
 * Builds a radio-button-style element tree in code. The tree is a two-column grid: the first
 * column stacks an outer ring named "Circle" and a smaller filled dot named "Check", and the
 * second column holds a ContentPresenter for the control's content. Both shapes are registered in
 * a name scope on the root grid so that visual-state setters can reach them by name. A
 * "CheckedStates" group shows or hides the dot and recolors the ring, and all colors are bound to
 * dynamic resource keys, so theme changes reach the tree after it is built.
 */
namespace eBill.Forms.Resources {
    
    
    public partial class GlobalStyles : global::Xamarin.Forms.ResourceDictionary {
        
        private sealed partial class CheckedRadioTemplate {
            
            /// <summary>
            /// Every call builds a new set of elements, so each control that uses the template gets
            /// its own instances. The root Grid is returned typed as object.
            /// </summary>
            internal object LoadDataTemplate() {
                global::Xamarin.Forms.Grid layout = new global::Xamarin.Forms.Grid();
                global::Xamarin.Forms.Grid indicator = new global::Xamarin.Forms.Grid();
                global::Xamarin.Forms.Shapes.Ellipse circle = new global::Xamarin.Forms.Shapes.Ellipse();
                global::Xamarin.Forms.Shapes.Ellipse check = new global::Xamarin.Forms.Shapes.Ellipse();
                global::Xamarin.Forms.ContentPresenter presenter = new global::Xamarin.Forms.ContentPresenter();
                
                // Setters with a TargetName are resolved through the name scope of the element
                // that owns the state groups, which here is the root grid. The strings registered
                // below must therefore match the TargetName values used in the setters.
                global::Xamarin.Forms.Internals.INameScope nameScope = new global::Xamarin.Forms.Internals.NameScope();
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(layout, nameScope);
                nameScope.RegisterName("Circle", circle);
                // StyleId is filled in with the registered name only when it is still null, so an
                // id that was already set is kept.
                if ((circle.StyleId == null)) {
                    circle.StyleId = "Circle";
                }
                nameScope.RegisterName("Check", check);
                if ((check.StyleId == null)) {
                    check.StyleId = "Check";
                }
                
                layout.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Fill);
                layout.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
                layout.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0d));
                layout.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(0d));
                // Both columns are Auto, so the total width follows the children. For example, a
                // 20-unit ring plus 5 units of spacing plus the presenter's own width.
                layout.SetValue(global::Xamarin.Forms.Grid.ColumnSpacingProperty, 5d);
                // A single star row takes the full height, and both the ring and the content are
                // vertically centered within it.
                layout.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition { Height = new global::Xamarin.Forms.GridLength(1d, global::Xamarin.Forms.GridUnitType.Star) });
                layout.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = global::Xamarin.Forms.GridLength.Auto });
                layout.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = global::Xamarin.Forms.GridLength.Auto });
                
                global::Xamarin.Forms.VisualStateGroup checkedStates = new global::Xamarin.Forms.VisualStateGroup();
                checkedStates.Name = "CheckedStates";
                
                global::Xamarin.Forms.VisualState checkedState = new global::Xamarin.Forms.VisualState();
                checkedState.Name = "Checked";
                // Checked only raises the dot's opacity to 1. It carries no stroke setter, so when
                // Unchecked is left and its setters are removed, the ring falls back to the
                // PrimaryColor stroke set directly on the circle further down.
                checkedState.Setters.Add(new global::Xamarin.Forms.Setter {
                    TargetName = "Check",
                    Property = global::Xamarin.Forms.VisualElement.OpacityProperty,
                    Value = 1d });
                checkedStates.States.Add(checkedState);
                
                global::Xamarin.Forms.VisualState uncheckedState = new global::Xamarin.Forms.VisualState();
                uncheckedState.Name = "Unchecked";
                // Unchecked makes the dot fully transparent and replaces the ring stroke with a
                // brush bound to BackgroundContrastColor.
                uncheckedState.Setters.Add(new global::Xamarin.Forms.Setter {
                    TargetName = "Check",
                    Property = global::Xamarin.Forms.VisualElement.OpacityProperty,
                    Value = 0d });
                global::Xamarin.Forms.SolidColorBrush uncheckedStroke = new global::Xamarin.Forms.SolidColorBrush();
                // SetDynamicResource binds the brush color to the resource key, so a later change
                // to that resource updates the stroke without rebuilding the tree.
                uncheckedStroke.SetDynamicResource(global::Xamarin.Forms.SolidColorBrush.ColorProperty, "BackgroundContrastColor");
                uncheckedState.Setters.Add(new global::Xamarin.Forms.Setter {
                    TargetName = "Circle",
                    Property = global::Xamarin.Forms.Shapes.Shape.StrokeProperty,
                    Value = uncheckedStroke });
                checkedStates.States.Add(uncheckedState);
                
                global::Xamarin.Forms.VisualStateGroupList stateGroups = new global::Xamarin.Forms.VisualStateGroupList();
                stateGroups.Add(checkedStates);
                // The groups are attached to the root grid, so any "Checked" or "Unchecked" state
                // change has to be applied to that element for these setters to run.
                layout.SetValue(global::Xamarin.Forms.VisualStateManager.VisualStateGroupsProperty, stateGroups);
                
                // No row or column is set on the indicator, so it lands in column 0, row 0, and
                // the ring and dot overlap inside it.
                indicator.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Fill);
                indicator.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Fill);
                indicator.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0d));
                indicator.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(0d));
                
                circle.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
                circle.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
                // The ring is 20 by 20 with a 2-unit stroke. The dot, at 10 by 10 and centered,
                // leaves 5 units to the ring's outer edge, which is 3 units of space inside the
                // stroke.
                circle.SetValue(global::Xamarin.Forms.VisualElement.HeightRequestProperty, 20d);
                circle.SetValue(global::Xamarin.Forms.Shapes.Shape.StrokeThicknessProperty, 2d);
                circle.SetValue(global::Xamarin.Forms.VisualElement.WidthRequestProperty, 20d);
                global::Xamarin.Forms.SolidColorBrush circleStroke = new global::Xamarin.Forms.SolidColorBrush();
                circleStroke.SetDynamicResource(global::Xamarin.Forms.SolidColorBrush.ColorProperty, "PrimaryColor");
                circle.SetValue(global::Xamarin.Forms.Shapes.Shape.StrokeProperty, circleStroke);
                // The circle is added before the check, so the dot is drawn on top of the ring.
                indicator.Children.Add(circle);
                
                check.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
                check.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
                check.SetValue(global::Xamarin.Forms.VisualElement.HeightRequestProperty, 10d);
                check.SetValue(global::Xamarin.Forms.VisualElement.WidthRequestProperty, 10d);
                global::Xamarin.Forms.SolidColorBrush checkFill = new global::Xamarin.Forms.SolidColorBrush();
                checkFill.SetDynamicResource(global::Xamarin.Forms.SolidColorBrush.ColorProperty, "PrimaryColor");
                check.SetValue(global::Xamarin.Forms.Shapes.Shape.FillProperty, checkFill);
                indicator.Children.Add(check);
                
                layout.Children.Add(indicator);
                
                // Column 1 is the second Auto column, which places the presenter to the right of
                // the indicator.
                presenter.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
                presenter.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
                layout.Children.Add(presenter);
                
                return layout;
            }
        }
        
        private sealed partial class bg {
            
            internal global::System.Object[] parentValues;
            
            internal GlobalStyles root;
        }
    }
}
