/*
 * Attaches a string source to WPF Image elements: setting it hands the image and value to
 * ImageQueue, and when ImageQueue raises OnComplate the bitmap is shown with a half-second opacity
 * fade-in and a WaitingProgress in the parent Grid is stopped.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace TelroNor.Controls
{
	public static class ImageDecoder
	{
		public static string GetSource(Image image)
		{
			if (image == null)
			{
				throw new ArgumentNullException("image");
			}
			return (string)image.GetValue(ImageDecoder.SourceProperty);
		}

		public static void SetSource(Image image, string value)
		{
			if (image == null)
			{
				throw new ArgumentNullException("image");
			}
			image.SetValue(ImageDecoder.SourceProperty, value);
		}

		private static void ImageQueue_OnComplate(Image image, string url, BitmapImage bitmap)
		{
			string source = ImageDecoder.GetSource(image);
			// The bitmap is applied only if the image still holds this URL, so a late result for
			// an earlier value is dropped once the source has changed.
			if (source == url)
			{
				image.Source = bitmap;
				Storyboard storyboard = new Storyboard();
				DoubleAnimation animation = new DoubleAnimation(0.0, 1.0, new Duration(TimeSpan.FromMilliseconds(500.0)));
				storyboard.Children.Add(animation);
				Storyboard.SetTarget(animation, image);
				Storyboard.SetTargetProperty(animation, new PropertyPath("Opacity", new object[0]));
				storyboard.Begin();
				// Stops only the first WaitingProgress among the Grid's children and leaves any
				// others running.
				if (image.Parent is Grid)
				{
					Grid grid = image.Parent as Grid;
					foreach (UIElement control in grid.Children)
					{
						if (control is WaitingProgress)
						{
							WaitingProgress waitingProgress = control as WaitingProgress;
							if (control != null)
							{
								waitingProgress.Stop();
								break;
							}
						}
					}
				}
			}
		}

		private static void OnSourceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			ImageQueue.Queue((Image)o, (string)e.NewValue);
		}

		/// <summary>
		/// Runs before any member of the class is first used, so one handler serves every attached
		/// image.
		/// </summary>
		static ImageDecoder()
		{
			ImageQueue.OnComplate += ImageDecoder.ImageQueue_OnComplate;
		}

		private static readonly DependencyProperty SourceProperty = DependencyProperty.RegisterAttached("Source", typeof(string), typeof(ImageDecoder), new PropertyMetadata(new PropertyChangedCallback(ImageDecoder.OnSourceChanged)));
	}
}
