/*
 * Draws one line of label text that slides and shrinks between an expanded area and a collapsed
 * area as a fraction moves from 0 (expanded) to 1 (collapsed). SetBounds supplies both areas.
 * Recalculate then computes a baseline for each state and the current interpolated position, size
 * and color. Draw paints the ellipsized text, scaling the canvas for sizes between the two states.
 * AnimateUp and AnimateDown run a ValueAnimator whose frames feed back into the ExpansionFraction
 * setter. Nothing is computed until the host view has a positive size and both areas exist.
 */
using System;

using Android.Animation;
using Android.Content.Res;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using AndroidX.Core.View;

using Xamarin.Forms.Platform.Android;

namespace IS.Widgets.Droid.NativeWidgets
{
	public class CollapsingTextHelper : IDisposable
	{
		private string _Text;
		/// <summary>
		/// Kept within 0 to 1 by the setter; 0 draws at the expanded position and size, 1 at the
		/// collapsed ones.
		/// </summary>
		private float _ExpansionFraction;
		private ColorStateList _TextColor;
		private Rect _ExpandedBounds;
		private Rect _CollapsedBounds;
		private int[] _State;
		private readonly View _View;
		private readonly TextPaint _TextPainter;

		private Typeface _ExpandedTypeface = Typeface.Default;
		private Typeface _CollapsedTypeface = Typeface.Default;
		private float _ExpandedTextSize = 15f;
		private float _CollapsedTextSize = 15f;

		private bool _DrawTitle;

		private string _TextToDraw = string.Empty;
		/// <summary>
		/// Canvas scale used by Draw. Between states the paint keeps the expanded size and this
		/// ratio shrinks the drawing; it is 1 at either end.
		/// </summary>
		private float _Scale;
		private RectF _CurrentBounds;
		/// <summary>
		/// Set when a bounds rectangle changes and cleared once a size calculation runs with a
		/// positive available width, forcing the text to be re-ellipsized for the new widths.
		/// </summary>
		private bool _BoundsChanged;
		private float _CurrentTextSize;

		private float _ExpandedDrawY;
		private float _CollapsedDrawY;

		private float _ExpandedDrawX;
		private float _CollapsedDrawX;

		private float _CurrentDrawX;
		private float _CurrentDrawY;

		private GravityFlags _ExpandedTextGravity = GravityFlags.Bottom;
		private GravityFlags _CollapsedTextGravity = GravityFlags.CenterVertical;

		private Typeface _CurrentTypeface;

		private IInterpolator _TextSizeInterpolator;
		private IInterpolator _PositionInterpolator;

		private ValueAnimator _Animator;

		private const long AnimationDuration = 200;

		public string Text
		{
			get => _Text;
			set
			{
				if (_Text == null || _Text != value)
				{
					_Text = value;
					// Clearing the drawn copy forces CalculateUsingTextSize to ellipsize the new
					// text even if size, typeface and bounds are unchanged.
					_TextToDraw = null;
					Recalculate();
				}
			}
		}

		public float ExpansionFraction
		{
			get => _ExpansionFraction;
			set
			{
				// Clamped, then ignored if within 0.0005 of the current value, so repeated
				// animator frames at the same value cause no recalculation or invalidation.
				value = Math.Min(1f, Math.Max(0f, value));
				if (HelperMethods.ApproximatelyEqual(_ExpansionFraction, value))
				{
					return;
				}
				_ExpansionFraction = value;
				CalculateCurrentOffsets();
			}
		}

		public Typeface ExpandedTypeface
		{
			get => _ExpandedTypeface;
			set
			{
				if (_ExpandedTypeface != value)
				{
					_ExpandedTypeface = value;
					Recalculate();
				}
			}
		}

		public Typeface CollapsedTypeface
		{
			get => _CollapsedTypeface;
			set
			{
				if (_CollapsedTypeface != value)
				{
					_CollapsedTypeface = value;
					Recalculate();
				}
			}
		}

		public float ExpandedTextSize
		{
			get => _ExpandedTextSize;
			set
			{
				if (!HelperMethods.ApproximatelyEqual(_ExpandedTextSize, value))
				{
					_ExpandedTextSize = value;
					Recalculate();
				}
			}
		}

		public float CollapsedTextSize
		{
			get => _CollapsedTextSize;
			set
			{
				if (!HelperMethods.ApproximatelyEqual(_CollapsedTextSize, value))
				{
					_CollapsedTextSize = value;
					Recalculate();
				}
			}
		}

		public ColorStateList TextColor
		{
			get => _TextColor;
			set
			{
				if (_TextColor != value)
				{
					_TextColor = value;
					Recalculate();
				}
			}
		}

		/// <summary>
		/// Without a state the list's default color is used; otherwise the color for the current
		/// state, falling back to zero when no entry matches.
		/// </summary>
		public Color CurrentTextColor => new Color(State == null ? TextColor.DefaultColor : TextColor.GetColorForState(State, new Color(0)));

		public Rect ExpandedBounds
		{
			get => _ExpandedBounds;
			private set
			{
				if (!HelperMethods.RectEquals(_ExpandedBounds, value))
				{
					_ExpandedBounds = value;
					OnBoundsChanged();
				}
			}
		}

		public Rect CollapsedBounds
		{
			get => _CollapsedBounds;
			private set
			{
				if (!HelperMethods.RectEquals(_CollapsedBounds, value))
				{
					_CollapsedBounds = value;
					OnBoundsChanged();
				}
			}
		}

		public int[] State
		{
			get => _State;
			set
			{
				_State = value;

				if (TextColor != null && TextColor.IsStateful)
				{
					Recalculate();
				}
			}
		}

		public CollapsingTextHelper(View view)
		{
			_View = view;
			_TextPainter = new TextPaint(PaintFlags.AntiAlias | PaintFlags.SubpixelText);

			_PositionInterpolator = new AccelerateInterpolator();
			// Size and position use different curves, so for one fraction the text's size and its
			// movement progress at different rates.
			_TextSizeInterpolator = AnimationUtils.LoadInterpolator(_View.Context, 17432583);
			_CurrentBounds = new RectF();
		}

		public void Dispose()
		{
			if (_Animator != null)
			{
				_Animator.Update -= OnAnimationUpdated;
				_Animator.Cancel();
				_Animator.Dispose();
			}
		}

		private void OnBoundsChanged()
		{
			_BoundsChanged = true;
			if (CollapsedBounds == null || ExpandedBounds == null)
			{
				_DrawTitle = false;
			}
			else
			{
				// The title is drawn only when both rectangles have positive width and height; a
				// null rectangle disables drawing too.
				_DrawTitle = CollapsedBounds.Width() > 0 && CollapsedBounds.Height() > 0
					&& ExpandedBounds.Width() > 0 && ExpandedBounds.Height() > 0;
			}
		}

		public void SetCollapsedFont(Xamarin.Forms.Font font)
		{
			CollapsedTypeface = font.ToTypeface();
			// Font sizes arrive in sp and are stored in pixels; for example, 12 sp at a scaled
			// density of 2 becomes 24 px.
			CollapsedTextSize = TypedValue.ApplyDimension(ComplexUnitType.Sp, (float)font.FontSize, _View.Context.Resources.DisplayMetrics);
		}

		public void SetBounds(int left, int right, int top, int bottom, int topPadding)
		{
			// The collapsed area sits directly above the expanded one. It spans from topPadding
			// down to top, and the expanded area runs from top down to bottom; both share the same
			// left and right.
			ExpandedBounds = new Rect(left, top, right, bottom);
			CollapsedBounds = new Rect(left, topPadding, right, top);

			Recalculate();
		}

		public void Recalculate()
		{
			// Until the view has a positive size and both areas exist nothing is computed; the
			// next SetBounds call, which ends here, catches up.
			if (_View.Height > 0 && _View.Width > 0
				&& CollapsedBounds != null && ExpandedBounds != null)
			{
				CalculateBaseOffsets();
				CalculateCurrentOffsets();
			}
		}

		public void Draw(Canvas canvas)
		{
			int saveCount = canvas.Save();

			if (_TextToDraw != null && _DrawTitle)
			{
				float x = _CurrentDrawX;
				float y = _CurrentDrawY;

				if (!HelperMethods.ApproximatelyEqual(_Scale, 1f))
				{
					// Scaling around the baseline start keeps the text anchored there while it
					// shrinks, rather than shrinking toward the canvas origin.
					canvas.Scale(_Scale, _Scale, x, y);
				}

				canvas.DrawText(_TextToDraw, 0, _TextToDraw.Length, x, y, _TextPainter);
			}

			canvas.RestoreToCount(saveCount);
		}

		private void CalculateBaseOffsets()
		{
			// Each state's offsets are measured with the paint set to that state's size, which
			// leaves the paint at the expanded size; the saved size is restored afterwards.
			float currentSize = _CurrentTextSize;

			ProcessOffsetsForState(CollapsedTextSize, _CollapsedTextGravity, CollapsedBounds,
				ref _CollapsedDrawX, ref _CollapsedDrawY);
			ProcessOffsetsForState(ExpandedTextSize, _ExpandedTextGravity, ExpandedBounds,
				ref _ExpandedDrawX, ref _ExpandedDrawY);

			SetInterpolatedTextSize(currentSize);
		}

		private void ProcessOffsetsForState(float textSize, GravityFlags textGravity, Rect bounds, ref float drawX, ref float drawY)
		{
			if (bounds == null)
			{
				return;
			}

			CalculateUsingTextSize(textSize);

			var textWidth = _TextToDraw != null ? _TextPainter.MeasureText(_TextToDraw, 0, _TextToDraw.Length) : 0;

			var absoluteGravity = (GravityFlags)GravityCompat.GetAbsoluteGravity((int)textGravity, 0);
			switch (absoluteGravity & GravityFlags.VerticalGravityMask)
			{
				case GravityFlags.Top:
					// Ascent is negative, so the baseline lands one ascent below the top; for
					// example, top 40 with ascent -12 gives 52.
					drawY = bounds.Top - _TextPainter.Ascent();
					break;
				case GravityFlags.Bottom:
					drawY = bounds.Bottom;
					break;
				default:
					// Centers the glyph box. With ascent -12 and descent 3 the height is 15, and
					// the baseline sits 7.5 - 3 = 4.5 below the center.
					float textHeight = _TextPainter.Descent() - _TextPainter.Ascent();
					float textOffset = (textHeight / 2) - _TextPainter.Descent();
					drawY = bounds.CenterY() + textOffset;
					break;
			}

			switch (absoluteGravity & GravityFlags.HorizontalGravityMask)
			{
				case GravityFlags.CenterHorizontal:
					drawX = bounds.CenterX() - (textWidth / 2);
					break;
				case GravityFlags.Right:
					drawX = bounds.Right - textWidth;
					break;
				default:
					drawX = bounds.Left;
					break;
			}
		}

		private void CalculateCurrentOffsets()
		{
			if (ExpandedBounds == null || CollapsedBounds == null)
			{
				return;
			}

			InterpolateBounds(ExpansionFraction);
			// Positions follow the accelerating curve. With expanded Y 100 and collapsed Y 20,
			// fraction 0.5 becomes 0.25 of the way, giving Y 80.
			_CurrentDrawX = HelperMethods.Lerp(_ExpandedDrawX, _CollapsedDrawX, ExpansionFraction, _PositionInterpolator);
			_CurrentDrawY = HelperMethods.Lerp(_ExpandedDrawY, _CollapsedDrawY, ExpansionFraction, _PositionInterpolator);

			SetInterpolatedTextSize(HelperMethods.Lerp(_ExpandedTextSize, _CollapsedTextSize, ExpansionFraction, _TextSizeInterpolator));
			_TextPainter.Color = CurrentTextColor;

			ViewCompat.PostInvalidateOnAnimation(_View);
		}

		private void SetInterpolatedTextSize(float textSize)
		{
			CalculateUsingTextSize(textSize);
			ViewCompat.PostInvalidateOnAnimation(_View);
		}

		private void CalculateUsingTextSize(float textSize)
		{
			if (Text == null)
			{
				return;
			}

			float collapsedWidth = CollapsedBounds.Width();
			float expandedWidth = ExpandedBounds.Width();

			float availableWidth;
			float newTextSize;
			bool updateDrawText = false;

			// At the collapsed size the paint uses that size directly with no scaling; any other
			// size, including interpolated ones, draws at the expanded size with a scale.
			if (HelperMethods.ApproximatelyEqual(textSize, CollapsedTextSize))
			{
				newTextSize = CollapsedTextSize;
				_Scale = 1f;

				if (_CurrentTypeface != CollapsedTypeface)
				{
					_CurrentTypeface = CollapsedTypeface;
					updateDrawText = true;
				}
				availableWidth = collapsedWidth;
			}
			else
			{
				newTextSize = ExpandedTextSize;

				if (_CurrentTypeface != ExpandedTypeface)
				{
					_CurrentTypeface = ExpandedTypeface;
					updateDrawText = true;
				}

				if (HelperMethods.ApproximatelyEqual(textSize, ExpandedTextSize))
				{
					_Scale = 1f;
				}
				else
				{
					// For example, expanded 15 with a requested 13.5 gives a scale of 0.9.
					_Scale = textSize / ExpandedTextSize;
				}

				float textSizeRatio = CollapsedTextSize / ExpandedTextSize;
				// Text is ellipsized at the expanded size, so the limit is the widest text that
				// still fits the collapsed area once shrunk. With sizes 15 and 12 and widths 300
				// and 200, the ratio is 0.8 and 240 exceeds 200, so the limit is min(250, 300) =
				// 250.
				if (expandedWidth * textSizeRatio > collapsedWidth)
				{
					availableWidth = Math.Min(collapsedWidth / textSizeRatio, expandedWidth);
				}
				else
				{
					availableWidth = expandedWidth;
				}
			}
			// A non-positive width leaves the committed size and the bounds flag untouched, so a
			// later call with usable bounds still re-ellipsizes.
			if (availableWidth > 0)
			{
				updateDrawText |= (!HelperMethods.ApproximatelyEqual(_CurrentTextSize, newTextSize)) || _BoundsChanged;
				_CurrentTextSize = newTextSize;
				_BoundsChanged = false;
			}
			if (string.IsNullOrEmpty(_TextToDraw) || updateDrawText)
			{
				_TextPainter.TextSize = _CurrentTextSize;
				_TextPainter.SetStyle(Paint.Style.FillAndStroke);
				_TextPainter.Density = 3;
				_TextPainter.SetTypeface(_CurrentTypeface);
				_TextPainter.LinearText = !HelperMethods.ApproximatelyEqual(1f, _Scale);
				var ellipsizedText = TextUtils.Ellipsize(Text, _TextPainter, availableWidth, TextUtils.TruncateAt.End);
				_TextToDraw = string.IsNullOrEmpty(ellipsizedText) ? Text : ellipsizedText;
			}
		}

		private void InterpolateBounds(float fraction)
		{
			if (ExpandedBounds != null && CollapsedBounds != null)
			{
				_CurrentBounds = new RectF(
					HelperMethods.Lerp(ExpandedBounds.Left, CollapsedBounds.Left, fraction, _PositionInterpolator),
					HelperMethods.Lerp(_ExpandedDrawY, _CollapsedDrawY, fraction, _PositionInterpolator),
					HelperMethods.Lerp(ExpandedBounds.Right, CollapsedBounds.Right, fraction, _PositionInterpolator),
					HelperMethods.Lerp(ExpandedBounds.Bottom, CollapsedBounds.Bottom, fraction, _PositionInterpolator)
				);
			}
		}

		public void AnimateUp(bool animate)
		{
			// Cancelling first stops a running animation from overwriting the new target or the
			// directly set fraction.
			if (_Animator != null && _Animator.IsRunning)
			{
				_Animator.Cancel();
			}
			if (animate)
			{
				AnimateToExpansionFraction(1f);
			}
			else
			{
				ExpansionFraction = 1f;
			}
		}

		public void AnimateDown(bool animate)
		{
			if (_Animator != null && _Animator.IsRunning)
			{
				_Animator.Cancel();
			}
			if (animate)
			{
				AnimateToExpansionFraction(0f);
			}
			else
			{
				ExpansionFraction = 0f;
			}
		}

		private void AnimateToExpansionFraction(float target)
		{
			if (!HelperMethods.ApproximatelyEqual(ExpansionFraction, target))
			{
				if (_Animator == null)
				{
					_Animator = new ValueAnimator();
					// The animator runs linearly because the easing is applied per property in
					// Lerp.
					_Animator.SetInterpolator(new LinearInterpolator());
					_Animator.SetDuration(AnimationDuration);
					_Animator.Update += OnAnimationUpdated;
				}
				// Starting from the current fraction lets a reversal mid-animation continue from
				// where the label is now.
				_Animator.SetFloatValues(ExpansionFraction, target);
				_Animator.Start();
			}
		}

		private void OnAnimationUpdated(object sender, ValueAnimator.AnimatorUpdateEventArgs e)
		{
			ExpansionFraction = (float)e.Animation.AnimatedValue;
		}
	}

	public static class HelperMethods
	{
		public static bool ApproximatelyEqual(float first, float second, float epsilon = 0.0005f)
		{
			return Math.Abs(first - second) < epsilon;
		}

		public static float Lerp(float startValue, float endValue, float fraction, IInterpolator interpolator)
		{
			if (interpolator != null)
			{
				// The curve reshapes the fraction before the linear blend. For start 10, end 20
				// and fraction 0.5, a squaring curve gives 12.5, while no curve gives 15.
				fraction = interpolator.GetInterpolation(fraction);
			}
			return startValue + (fraction * (endValue - startValue));
		}

		public static bool RectEquals(Rect first, Rect second)
		{
			if (first == null)
			{
				return second == null;
			}
			if (second == null)
			{
				return false;
			}
			return first.Left == second.Left && first.Right == second.Right && first.Top == second.Top
				&& first.Bottom == second.Bottom;
		}

		public static Color BlendColors(Color firstColor, Color secondColor, float ratio)
		{
			// Computes a channel-wise weighted average, truncated by the int casts. Ratio 0
			// returns the first color and 1 the second, and 255 blended with 0 at 0.5 gives 127.
			float inverseRatio = 1f - ratio;
			float a = (Color.GetAlphaComponent(firstColor) * inverseRatio) + (Color.GetAlphaComponent(secondColor) * ratio);
			float r = (Color.GetRedComponent(firstColor) * inverseRatio) + (Color.GetRedComponent(secondColor) * ratio);
			float g = (Color.GetGreenComponent(firstColor) * inverseRatio) + (Color.GetGreenComponent(secondColor) * ratio);
			float b = (Color.GetBlueComponent(firstColor) * inverseRatio) + (Color.GetBlueComponent(secondColor) * ratio);
			return Color.Argb((int)a, (int)r, (int)g, (int)b);
		}
	}
}
