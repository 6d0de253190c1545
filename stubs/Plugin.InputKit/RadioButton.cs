// Stand-in for Plugin.InputKit's RadioButtonGroupView and RadioButton (Plugin.InputKit.Shared.Controls): only the
// members the app uses, built from Xamarin.Forms views. A RadioButton is a row of two labels, the mark "(o)" or
// "( )" and its Text; a tap (its TapGestureRecognizer, whose Command does the work) checks it and raises Clicked.
using System;
using System.Linq;
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    /// <summary>A layout of radio buttons and other views; checking one radio button unchecks the others.</summary>
    public class RadioButtonGroupView : StackLayout
    {
        internal void OnChecked(RadioButton checkedButton)
        {
            foreach (var button in Children.OfType<RadioButton>().Where(b => b != checkedButton))
                button.IsChecked = false;
        }
    }

    public class RadioButton : StackLayout
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string),
            typeof(RadioButton), null, propertyChanged: (b, o, n) => ((RadioButton)b)._TextLabel.Text = (string)n);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color),
            typeof(RadioButton), Color.Default, propertyChanged: (b, o, n) => ((RadioButton)b)._TextLabel.TextColor = (Color)n);
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color),
            typeof(RadioButton), Color.Default, propertyChanged: (b, o, n) => ((RadioButton)b)._MarkLabel.TextColor = (Color)n);
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool),
            typeof(RadioButton), false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((RadioButton)b).OnIsCheckedChanged((bool)n));

        readonly Label _MarkLabel = new Label { Text = "( )" };
        readonly Label _TextLabel = new Label();

        /// <summary>Raised by a tap on the button.</summary>
        public event EventHandler Clicked;

        public RadioButton()
        {
            Orientation = StackOrientation.Horizontal;
            Children.Add(_MarkLabel);
            Children.Add(_TextLabel);
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(OnTapped) });
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        /// <summary>Colour of the mark.</summary>
        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        void OnTapped()
        {
            IsChecked = true;
            Clicked?.Invoke(this, EventArgs.Empty);
        }

        void OnIsCheckedChanged(bool isChecked)
        {
            _MarkLabel.Text = isChecked ? "(o)" : "( )";
            if (isChecked)
                (Parent as RadioButtonGroupView)?.OnChecked(this);
        }
    }
}
