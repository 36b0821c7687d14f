/*
 * Extends the AppCompat edit text with a floating label drawn by a CollapsingTextHelper supplied
 * by the caller. When placeholder animation is on, the placeholder moves from the native hint into
 * the helper and the top padding grows to hold the collapsed label. Layout passes the label areas
 * to the helper, drawable state drives its color, and text changes or layout raise or lower it.
 * Selection changes are re-raised as a Forms event.
 */
using System;

using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.View;
using AndroidTextUtils = Android.Text.TextUtils;

using Java.Lang;

using Xamarin.Forms.Platform.Android;

using XFPA = Xamarin.Forms.Platform.Android;

namespace IS.Widgets.Droid.NativeWidgets
{
	public class LabeledEditText : AndroidX.AppCompat.Widget.AppCompatEditText
	{
		public event EventHandler<XFPA.SelectionChangedEventArgs> SelectionChanged;

		private CollapsingTextHelper _CollapsingTextHelper;
		private int _BasePaddingTop;
		private bool _ShouldAnimate;

		public LabeledEditText(Context context, CollapsingTextHelper helper) : base(context)
		{
			_CollapsingTextHelper = helper;
			_BasePaddingTop = PaddingTop;
		}

		public override IInputConnection OnCreateInputConnection(EditorInfo outAttrs)
		{
			var connection = base.OnCreateInputConnection(outAttrs);
			if (connection != null && outAttrs != null)
			{
				// A hint is filled in only when the editor info has none. The view's Hint is
				// preferred, falling back to the label text, which holds the placeholder while
				// Hint is blanked for animation.
				bool needsHint = string.IsNullOrEmpty(outAttrs.HintText?.ToString());
				if (needsHint)
				{
					if (string.IsNullOrEmpty(Hint))
					{
						if (!string.IsNullOrEmpty(_CollapsingTextHelper.Text))
						{
							outAttrs.HintText = new Java.Lang.String(_CollapsingTextHelper.Text);
						}
					}
					else
					{
						outAttrs.HintText = new Java.Lang.String(Hint);
					}
				}
			}

			return connection;
		}

		public override void SetText(ICharSequence text, TextView.BufferType type)
		{
			// Only non-focusable, laid-out views pre-ellipsize, to the width between the compound
			// paddings; an empty ellipsized result keeps the original text.
			if (!Focusable && ViewCompat.IsLaidOut(this) && text != null)
			{
				int availableWidth = Width - CompoundPaddingLeft - CompoundPaddingRight;
				var ellipsizedText = AndroidTextUtils.Ellipsize(text.ToString(), Paint, availableWidth, AndroidTextUtils.TruncateAt.End);
				if (!string.IsNullOrEmpty(ellipsizedText))
				{
					text = new Java.Lang.String(ellipsizedText);
				}
			}

			base.SetText(text, type);
		}

		protected override void OnTextChanged(ICharSequence text, int start, int lengthBefore, int lengthAfter)
		{
			base.OnTextChanged(text, start, lengthBefore, lengthAfter);

			// Every edit collapses or expands the label depending on whether text remains.
			UpdateLabelState(true);
		}

		protected override void OnSelectionChanged(int selStart, int selEnd)
		{
			base.OnSelectionChanged(selStart, selEnd);
			SelectionChanged?.Invoke(this, new XFPA.SelectionChangedEventArgs(selStart, selEnd));
		}

		public override Typeface Typeface
		{
			get => base.Typeface;
			set
			{
				base.Typeface = value;
				// The helper is null after Dispose, and while the base constructor runs before the
				// constructor body assigns it.
				if (_CollapsingTextHelper != null)
				{
					_CollapsingTextHelper.ExpandedTypeface = value;
				}
			}
		}

		public override void SetTextSize([GeneratedEnum] ComplexUnitType unit, float size)
		{
			base.SetTextSize(unit, size);
			if (_CollapsingTextHelper != null)
			{
				// TextSize reads back the size in pixels, the unit the helper stores.
				_CollapsingTextHelper.ExpandedTextSize = TextSize;
			}
		}

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			// Padding is adjusted before measuring so the label's extra top room counts in the
			// measured height.
			UpdateInputLayoutMargins();

			base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
		}

		protected override void OnLayout(bool changed, int l, int t, int r, int b)
		{
			base.OnLayout(changed, l, t, r, b);

			// The label areas come from this view's edges in its parent's coordinates. The
			// collapsed area runs from Top to Top plus the compound top padding. The expanded area
			// runs from there to Bottom, less bottom padding and the paint's descent, leaving room
			// for descenders below a bottom-aligned baseline.
			if (changed || _CollapsingTextHelper.CollapsedBounds == null || _CollapsingTextHelper.ExpandedBounds == null)
			{
				int left = Left + CompoundPaddingLeft;
				int right = Right - CompoundPaddingRight;
				int expandedBottom = (int)(Bottom - CompoundPaddingBottom - Paint.Descent());
				int collapsedTop = Top + CompoundPaddingTop;
				_CollapsingTextHelper.SetBounds(left, right, collapsedTop, expandedBottom, Top);
			}

			if (changed && !Focusable)
			{
				//Hack so that the text will be redrawn as truncated if it's too long
				SetText(Text);
			}

			if (_ShouldAnimate)
			{
				UpdateLabelState(true);
			}
		}

		protected override void DrawableStateChanged()
		{
			base.DrawableStateChanged();

			// Forwarding the drawable state lets a stateful color list switch the label to the
			// focused or disabled color.
			_CollapsingTextHelper.State = GetDrawableState();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Only the reference is dropped; the helper came from the constructor and is not
				// disposed here.
				_CollapsingTextHelper = null;
			}

			base.Dispose(disposing);
		}

		public void UpdateHintColors(IS.Widgets.Utilities.IFloatingLabelView element)
		{
			var placeHolderColor = element.PlaceholderColor.ToAndroid(IS.Widgets.Utilities.DefaultValues.InputHeaders.DefaultPlaceholderColor);
			var focusColor = element.FocusColor.ToAndroid(IS.Widgets.Utilities.DefaultValues.InputHeaders.DefaultFocusedColor);

			Color disableColor;
			if (element.DisabledTextColor.IsDefault)
			{
				var disabledAlpha = Context.Theme.ObtainStyledAttributes(new int[] { Android.Resource.Attribute.DisabledAlpha }).GetFloat(0, 0);
				disableColor = IS.Widgets.Utilities.DefaultValues.InputHeaders.DefaultPlaceholderColor.ToAndroid();
				// For example, a theme disabledAlpha of 0.5 gives an alpha of 127 on the
				// placeholder color.
				disableColor.A = (byte)(disabledAlpha * 255);
			}
			else
			{
				disableColor = element.DisabledTextColor.ToAndroid();
			}
			//https://github.com/aosp-mirror/platform_frameworks_support/blob/master/design/src/android/support/design/widget/TextInputLayout.java#L521
			var colorsList = new ColorStateList(new int[][]
			{
				new int[] { Android.Resource.Attribute.StateFocused },
				new int[]{-Android.Resource.Attribute.StateEnabled},
				new int[0]
			}, new int[] { focusColor, disableColor, placeHolderColor });

			// Entries are matched in order, so a focused view gets the focus color even when
			// disabled, and the empty state set catches every other state.
			_CollapsingTextHelper.TextColor = colorsList;
			SetHintTextColor(colorsList);
			SetHighlightColor(focusColor);

			if (element.ShowBorder)
			{
				SupportBackgroundTintList = colorsList;
			}
			else
			{
				// A single empty state set matches every state, making the underline transparent
				// in all of them.
				SupportBackgroundTintList = new ColorStateList(new int[][] { new int[] { } }, new int[] { Color.Transparent.ToArgb() });
			}

			UpdateLabelState(false);
		}

		public void UpdatePlaceholderAnimation(string placeholder, bool animate)
		{
			// The label animates only with a non-empty placeholder and animate set. In that case
			// the helper draws the placeholder and the native hint is blanked; otherwise the
			// native hint shows it and the helper draws nothing.
			_ShouldAnimate = !string.IsNullOrEmpty(placeholder) && animate;

			if (_ShouldAnimate)
			{
				Hint = string.Empty;
				_CollapsingTextHelper.Text = placeholder;
			}
			else
			{
				Hint = placeholder;
				_CollapsingTextHelper.Text = null;
			}

			UpdateInputLayoutMargins();
		}

		public void UpdateHeaderFont(Xamarin.Forms.Font font)
		{
			_CollapsingTextHelper.SetCollapsedFont(font);
			UpdateInputLayoutMargins();
			UpdateLabelState(false);
		}

		private void UpdateInputLayoutMargins()
		{
			var paddingTop = _BasePaddingTop;
			if (_ShouldAnimate)
			{
				// A separate paint set like the collapsed label measures its height; for example,
				// size 24 with ascent -22 and descent 6 adds 24 + 28 = 52 px.
				var labelTextPainter = new TextPaint();
				labelTextPainter.SetTypeface(_CollapsingTextHelper.CollapsedTypeface);
				labelTextPainter.TextSize = _CollapsingTextHelper.CollapsedTextSize;

				// Adds room for the label's height, in pixels, on top of the base padding.
				paddingTop = (int)(_BasePaddingTop + (labelTextPainter.TextSize + labelTextPainter.Descent() - labelTextPainter.Ascent()));
			}
			// Skipping an unchanged value matters because this runs inside OnMeasure and
			// SetPadding requests another layout.
			if (paddingTop != PaddingTop)
			{
				SetPadding(PaddingLeft, paddingTop, PaddingRight, PaddingBottom);
			}
		}

		private void UpdateLabelState(bool animate)
		{
			// Non-empty text raises the label to the collapsed position; empty text lowers it back
			// over the input.
			if (_ShouldAnimate)
			{
				if (!string.IsNullOrEmpty(Text))
				{
					_CollapsingTextHelper.AnimateUp(animate);
				}
				else
				{
					_CollapsingTextHelper.AnimateDown(animate);
				}
			}
		}
	}
}
