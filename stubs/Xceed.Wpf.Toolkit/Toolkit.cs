// Stand-in for the Extended WPF Toolkit (Xceed.Wpf.Toolkit), which no registry here serves.
// Only the controls and members that TicketPrinter uses, as plain working WPF controls: a value
// typed into an up-down box or a colour picker changes Value / SelectedColor and raises the event.
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit.PropertyGrid")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit.PropertyGrid.Attributes")]

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// A text box holding a nullable value: text typed in is parsed into Value, and Value is shown
    /// as text. ValueChanged carries the old and new value as objects.
    /// </summary>
    public abstract class ValueBox<T> : TextBox where T : struct
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(T?), typeof(ValueBox<T>),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            "ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(ValueBox<T>));

        private bool updatingText;

        public T? Value
        {
            get { return (T?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        protected abstract bool TryParse(string text, out T value);

        protected virtual string Format(T value)
        {
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ValueBox<T> box = (ValueBox<T>)d;
            box.updatingText = true;
            box.Text = e.NewValue == null ? "" : box.Format((T)e.NewValue);
            box.updatingText = false;
            box.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (updatingText)
            {
                return;
            }
            T parsed;
            if (string.IsNullOrWhiteSpace(Text))
            {
                Value = null;
            }
            else if (TryParse(Text, out parsed))
            {
                Value = parsed;
            }
        }
    }

    /// <summary>
    /// Text entry only: unlike the toolkit's IntegerUpDown, there are no spin buttons, no arrow-key
    /// stepping and no Increment, Minimum or Maximum, so any integer the current culture parses is
    /// taken as the value.
    /// </summary>
    public class IntegerUpDown : ValueBox<int>
    {
        protected override bool TryParse(string text, out int value)
        {
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value);
        }
    }

    public class DecimalUpDown : ValueBox<decimal>
    {
        protected override bool TryParse(string text, out decimal value)
        {
            return decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out value);
        }
    }

    /// <summary>
    /// Unlike the toolkit's DateTimePicker, there is no drop-down calendar; a date can only be
    /// typed, is parsed with the current culture and is shown in its "g" short date and time form.
    /// </summary>
    public class DateTimePicker : ValueBox<DateTime>
    {
        protected override bool TryParse(string text, out DateTime value)
        {
            return DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out value);
        }

        protected override string Format(DateTime value)
        {
            return value.ToString("g", CultureInfo.CurrentCulture);
        }
    }

    /// <summary>
    /// A colour with the name it is listed under.
    /// </summary>
    public class ColorItem
    {
        public ColorItem(Color? color, string name)
        {
            Color = color;
            Name = name;
        }

        public Color? Color { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// A text box for a colour such as #FF112233 or a colour name; the colour chosen is shown as
    /// the box's background and added to RecentColors.
    /// </summary>
    public class ColorPicker : TextBox
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            "SelectedColor", typeof(Color?), typeof(ColorPicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorChanged));

        public static readonly RoutedEvent SelectedColorChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectedColorChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Color?>), typeof(ColorPicker));

        private bool updatingText;

        /// <summary>
        /// Unlike the toolkit's ColorPicker, there is no drop-down palette of standard or available
        /// colours; a colour can only be typed, and text that ColorConverter cannot read leaves
        /// SelectedColor unchanged.
        /// </summary>
        public ColorPicker()
        {
            RecentColors = new ObservableCollection<ColorItem>();
        }

        public ObservableCollection<ColorItem> RecentColors { get; set; }

        public Color? SelectedColor
        {
            get { return (Color?)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<Color?> SelectedColorChanged
        {
            add { AddHandler(SelectedColorChangedEvent, value); }
            remove { RemoveHandler(SelectedColorChangedEvent, value); }
        }

        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorPicker picker = (ColorPicker)d;
            Color? color = (Color?)e.NewValue;
            picker.updatingText = true;
            picker.Text = color.HasValue ? color.Value.ToString() : "";
            picker.updatingText = false;
            picker.Background = color.HasValue ? new SolidColorBrush(color.Value) : null;
            if (color.HasValue)
            {
                picker.RecentColors.Add(new ColorItem(color, color.Value.ToString()));
            }
            picker.RaiseEvent(new RoutedPropertyChangedEventArgs<Color?>((Color?)e.OldValue, color, SelectedColorChangedEvent));
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (updatingText)
            {
                return;
            }
            try
            {
                SelectedColor = (Color)ColorConverter.ConvertFromString(Text);
            }
            catch (Exception ex) when (ex is FormatException || ex is NotSupportedException)
            {
            }
        }
    }
}

namespace Xceed.Wpf.Toolkit.PropertyGrid
{
    /// <summary>
    /// Present only because TicketPrinter imports this namespace.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
    /// <summary>
    /// Present only because TicketPrinter imports this namespace.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}
