/*
 * Stand-in for the Extended WPF Toolkit's up-down base (Xceed.Wpf.Toolkit.Primitives), which no
 * package registry here serves. Only what UIDataControlsInteractionWithController uses: a control
 * holding a typed Value and its Text, kept in step, with an up and a down button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Xceed.Wpf.Toolkit.Primitives
{
    public abstract class UpDownBase<T> : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string),
            typeof(UpDownBase<T>), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((UpDownBase<T>)d).OnTextChanged((string)e.NewValue)));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(T),
            typeof(UpDownBase<T>), new FrameworkPropertyMetadata(default(T), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((UpDownBase<T>)d).OnValueChanged((T)e.NewValue)));

        private readonly TextBox m_TextBox = new TextBox();
        private bool m_IsSyncing;

        protected UpDownBase()
        {
            var upButton = new RepeatButton { Content = "\u25B2", FontSize = 7 };
            var downButton = new RepeatButton { Content = "\u25BC", FontSize = 7 };
            upButton.Click += (s, e) => Value = Increase(Value);
            downButton.Click += (s, e) => Value = Decrease(Value);
            // Typed text reaches Text only when the box loses focus; this stub has no Enter-key
            // commit, which the toolkit's control also handles.
            m_TextBox.LostFocus += (s, e) => Text = m_TextBox.Text;

            var buttons = new UniformGrid { Rows = 2, Columns = 1 };
            buttons.Children.Add(upButton);
            buttons.Children.Add(downButton);
            var panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Right);
            panel.Children.Add(buttons);
            panel.Children.Add(m_TextBox);

            var template = new ControlTemplate(GetType());
            template.VisualTree = new FrameworkElementFactory(typeof(ContentPresenter));
            template.VisualTree.SetValue(ContentPresenter.ContentProperty, panel);
            Template = template;
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public T Value
        {
            get { return (T)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        protected abstract bool TryParse(string text, out T value);
        protected abstract string Format(T value);
        protected abstract T Increase(T value);
        protected abstract T Decrease(T value);

        private void OnTextChanged(string text)
        {
            m_TextBox.Text = text;
            if (m_IsSyncing)
                return;
            T value;
            m_IsSyncing = true;
            Value = TryParse(text, out value) ? value : default(T);
            m_IsSyncing = false;
        }

        private void OnValueChanged(T value)
        {
            if (m_IsSyncing)
                return;
            m_IsSyncing = true;
            Text = Format(value);
            m_IsSyncing = false;
        }
    }
}
