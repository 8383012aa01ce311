// Stand-in for MahApps.Metro (the UI library), written for this project.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A number box: a TextBox (PART_TextBox) with up and down buttons (PART_NumericUp,
    /// PART_NumericDown) that step the Value by one. Typed text is taken on Enter or when focus
    /// leaves; an empty box gives a null Value, text that is no number is put back. Value is
    /// never below Minimum.
    /// </summary>
    [TemplatePart(Name = PART_TextBox, Type = typeof(TextBox))]
    [TemplatePart(Name = PART_NumericUp, Type = typeof(ButtonBase))]
    [TemplatePart(Name = PART_NumericDown, Type = typeof(ButtonBase))]
    public class NumericUpDown : Control
    {
        private const string PART_TextBox = "PART_TextBox";
        private const string PART_NumericUp = "PART_NumericUp";
        private const string PART_NumericDown = "PART_NumericDown";

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(double), typeof(NumericUpDown),
                new PropertyMetadata(double.MinValue, OnMinimumChanged));

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double?), typeof(NumericUpDown),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        private TextBox textBox;
        private ButtonBase upButton;
        private ButtonBase downButton;

        static NumericUpDown()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NumericUpDown), new FrameworkPropertyMetadata(typeof(NumericUpDown)));
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            if (textBox != null)
            {
                textBox.LostFocus -= TextBox_LostFocus;
                textBox.KeyDown -= TextBox_KeyDown;
            }
            if (upButton != null)
            {
                upButton.Click -= UpButton_Click;
            }
            if (downButton != null)
            {
                downButton.Click -= DownButton_Click;
            }
            base.OnApplyTemplate();
            textBox = GetTemplateChild(PART_TextBox) as TextBox;
            upButton = GetTemplateChild(PART_NumericUp) as ButtonBase;
            downButton = GetTemplateChild(PART_NumericDown) as ButtonBase;
            if (textBox != null)
            {
                textBox.LostFocus += TextBox_LostFocus;
                textBox.KeyDown += TextBox_KeyDown;
            }
            if (upButton != null)
            {
                upButton.Click += UpButton_Click;
            }
            if (downButton != null)
            {
                downButton.Click += DownButton_Click;
            }
            ShowValue();
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TakeText();
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                TakeText();
            }
        }

        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            TakeText();
            Value = (Value ?? 0) + 1;
        }

        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            TakeText();
            Value = (Value ?? 0) - 1;
        }

        private void TakeText()
        {
            if (textBox == null)
            {
                return;
            }
            double number;
            if (string.IsNullOrWhiteSpace(textBox.Text))
            {
                Value = null;
            }
            else if (double.TryParse(textBox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out number))
            {
                Value = number;
            }
            ShowValue();
        }

        private void ShowValue()
        {
            if (textBox != null)
            {
                textBox.Text = Value.HasValue ? Value.Value.ToString(CultureInfo.CurrentCulture) : string.Empty;
            }
        }

        private static void OnMinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NumericUpDown)d).ShowValue();
        }

        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            double? value = (double?)baseValue;
            if (!value.HasValue)
            {
                return null;
            }
            return Math.Max(((NumericUpDown)d).Minimum, value.Value);
        }
    }
}
