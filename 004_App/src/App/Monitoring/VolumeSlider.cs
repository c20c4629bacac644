/*
 * Slider whose integer Volume drives a gradient fill on its track. OnApplyTemplate finds the
 * gradient stop, the fill rectangle, the thumb and the track border by name in the template. Until
 * then those fields are null, and volume or visibility changes only reach the visuals where the
 * code checks for null. IsSliderVisible is kept in a plain field and pushed to the thumb whenever
 * one exists.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;

namespace App.Monitoring
{
	public sealed class VolumeSlider : Slider
	{
		public VolumeSlider()
		{
		}

		protected GradientStop GetFillStop()
		{
			return this.fillStop;
		}

		protected void SetFillStop(GradientStop stop)
		{
			this.fillStop = stop;
		}

		protected Rectangle GetTrackFill()
		{
			return this.trackFill;
		}

		protected void SetTrackFill(Rectangle rectangle)
		{
			this.trackFill = rectangle;
		}

		public bool IsSliderVisible
		{
			get
			{
				return this.sliderVisible;
			}
			set
			{
				// Before the template is applied the value is only stored, and OnApplyTemplate
				// later applies it to the thumb.
				if (this.thumb != null)
				{
					this.thumb.Visibility = (value ? Visibility.Visible : Visibility.Hidden);
				}
				this.sliderVisible = value;
			}
		}

		public int Volume
		{
			get
			{
				return (int)base.GetValue(VolumeSlider.VolumeProperty);
			}
			set
			{
				base.SetValue(VolumeSlider.VolumeProperty, value);
			}
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			this.SetFillStop(base.GetTemplateChild(StringTable.GetString(786512548)) as GradientStop);
			this.SetTrackFill(base.GetTemplateChild(StringTable.GetString(786512586)) as Rectangle);
			this.thumb = (base.Template.FindName(StringTable.GetString(786512623), this) as Thumb);
			this.thumb.Visibility = (this.sliderVisible ? Visibility.Visible : Visibility.Hidden);
			this.trackBorder = (base.Template.FindName(StringTable.GetString(786512611), this) as Border);
			this.trackBorder.Background = (base.TryFindResource(StringTable.GetString(786512397)) as Brush);
		}

		private static void OnVolumeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			VolumeSlider slider = d as VolumeSlider;
			int volume = (int)e.NewValue;
			// Zero hides the fill. Any other value sets the stop offset to 1 − volume/100: volume
			// 75 gives 0.25 and volume 100 gives 0. Dividing by 100.0 keeps the fraction, where
			// integer division would truncate it to 0.
			if (volume == 0)
			{
				if (slider.GetTrackFill() != null)
				{
					slider.GetTrackFill().Visibility = Visibility.Hidden;
					return;
				}
			}
			else if (slider.GetTrackFill() != null)
			{
				slider.GetTrackFill().Visibility = Visibility.Visible;
				slider.GetFillStop().Offset = 1.0 - volume / 100.0;
			}
		}

		public static readonly DependencyProperty IsSliderVisibleProperty = DependencyProperty.Register(StringTable.GetString(786512519), typeof(bool), typeof(VolumeSlider), new UIPropertyMetadata(true));

		/// <summary>
		/// Defaults to 0. The callback runs only when the value actually changes, so setting the
		/// current value again does not update the fill.
		/// </summary>
		public static readonly DependencyProperty VolumeProperty = DependencyProperty.Register(StringTable.GetString(786512561), typeof(int), typeof(VolumeSlider), new UIPropertyMetadata(0, new PropertyChangedCallback(VolumeSlider.OnVolumeChanged)));

		private GradientStop fillStop;

		private Rectangle trackFill;

		private bool sliderVisible = true;

		private Thumb thumb;

		private Border trackBorder;
	}
}
