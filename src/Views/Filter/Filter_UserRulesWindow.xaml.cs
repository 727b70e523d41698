/*
 * A WPF user control that lists the user's filter rules and lets the user add a new domain rule.
 * The constructor binds the control to itself, builds one Filter_OneFilterPanel per rule from
 * MyMainViewModel.Instance.FilterRules, and turns off input-method entry in the text box. Each
 * text change runs a domain check that enables or disables the add button. A click checks the text
 * again, passes it to MainViewController.Instance.AddFilterRule, rebuilds the list and clears the
 * box. Hover handlers swap the cursor and brush resources.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Models;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;

namespace cc.brirazo.evvetia.Views.Filter
{
    /// <summary>
    /// Command exposed through HelpCommand: it can always run, and it asks the main view controller
    /// to show the filter help.
    /// </summary>
    internal class FilterHelpCommand : System.Windows.Input.ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event System.EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            MainViewController.Instance.OnShowFilterHelp();
        }
    }

    public partial class Filter_UserRulesWindow : UserControl, INotifyPropertyChanged
    {
        private FilterHelpCommand _helpCommand = new FilterHelpCommand();

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ICommand HelpCommand
        {
            get { return _helpCommand; }
        }

        /// <summary>
        /// Each getter calls the translator on every read, so a change notification or a binding
        /// UpdateTarget picks up the current text.
        /// </summary>
        public string HowToAddFilterLabel { get { return evvetiaTranslate.GetString("S_Label_HowToAddFilter"); } }
        public string AddFilterLabel { get { return evvetiaTranslate.GetString("S_Button_AddFilter"); } }
        public string PlaceHolderLabel { get { return evvetiaTranslate.GetString("S_Label_FilterPlaceHolder"); } }


        public Filter_UserRulesWindow()
        {
            InitializeComponent();
            // Binding to itself lets the XAML resolve HelpCommand and the label properties on this
            // control.
            this.DataContext = this;
            UpdateFilterRules();
            InputMethod.SetIsInputMethodEnabled(NewRuleText, false);
        }


        /// <summary>
        /// Each call clears the panel and rebuilds it from the view model's list. A null list
        /// leaves the panel empty.
        /// </summary>
        public void UpdateFilterRules()
        {  // user filter 加载过程
            List<FilterRule> ownRules = MyMainViewModel.Instance.FilterRules;
            UserRulesList.Children.Clear();
            if (ownRules != null)
            {
                foreach (var rule in ownRules)
                {  // generate new rule and add to list
                   // add rule text to new Filter_OneFilterPanel
                    Filter_OneFilterPanel newPanel = new Filter_OneFilterPanel { OwnRule = rule };
                    UserRulesList.Children.Add(newPanel);
                }
            }
        }
 

        private void AddRuleButton_MouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Hand;
            AddRuleButton.Background = (Brush)Application.Current.FindResource("evvetiaDarkGreenButtonBrush");
        }

        private void AddRuleButton_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
            AddRuleButton.Background = (Brush)Application.Current.FindResource("evvetiaGreenButtonBrush");
        }



        /// <summary>
        /// Accepts exactly one dot with non-empty text on both sides, then applies the regex. The
        /// regex needs a total length of 4–253, labels of 1–63 letters, digits or hyphens that
        /// neither start nor end with a hyphen, and a final part of 2–63 letters. For example,
        /// "example.com" passes; "a.b.com" has three parts and ".com" has an empty part, so both
        /// fail; "a.b" passes the split but fails the regex.
        /// </summary>
        private Boolean LooksLikeDomainName(string value)
        {
            // assume cannot be two subdomains because we want to restrict domains as much as possible
            // value can be null because the textbox might be default empty
            if (String.IsNullOrEmpty(value))
            {
                return false;  // domain name is empty string
            }

            // First, 有且仅有一个点
            String[] valueParts = value.Split('.');
            if (valueParts.Length != 2)
            {
                return false;
            }
            if (String.IsNullOrEmpty(valueParts[0]) || String.IsNullOrEmpty(valueParts[1]))
            {
                return false;
            }

            // 字符区间内
            // 判断是否符合标准的域名
            Match match = Regex.Match(value, @"(?=^.{4,253}$)(^((?!-)[a-zA-Z0-9-]{1,63}(?<!-)\.)+[a-zA-Z]{2,63}$)");
            if (!match.Success)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The button state follows the check on every change. This includes the clear after an
        /// add, which turns the button off again.
        /// </summary>
        private void NewRuleText_TextChanged(object sender, TextChangedEventArgs e)
        {
            string userRuleText = NewRuleText.Text;
            if (LooksLikeDomainName(userRuleText))
            {
                AddRuleButton.IsEnabled = true;
            }
            else
            {
                AddRuleButton.IsEnabled = false;
            }
        }

        private void AddRuleButton_Click(object sender, RoutedEventArgs e)
        {
            // The text is checked again here, so a click never depends on the button's enabled
            // state alone.
            if (NewRuleText.Text.Length > 0 && LooksLikeDomainName(NewRuleText.Text))
            {
                MainViewController.Instance.AddFilterRule(NewRuleText.Text);
                // The list is rebuilt before the box is cleared. The clear then fires TextChanged,
                // which disables the button.
                UpdateFilterRules();
                NewRuleText.Text = "";
            }
        }


        /// <summary>
        /// PlaceHolderLabel is refreshed through PropertyChanged. The two labels are refreshed by
        /// making their bindings read again, and the ?. skips a label that has no binding.
        /// </summary>
        public void UpdateBindings()
        {
            OnPropertyChanged("PlaceHolderLabel");
            Label_HowToAddFilter.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_AddFilter.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
        }

        private void NewRuleText_MouseEnter(object sender, MouseEventArgs e)
        {
            // OverrideCursor applies to the whole application, so each leave handler sets it back
            // to Arrow.
            Mouse.OverrideCursor = Cursors.IBeam;
        }

        private void NewRuleText_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
        }

  

        private void Label_HowToAddFilter_MouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Hand;
            Label_HowToAddFilter.Foreground = (Brush)Application.Current.FindResource("evvetiaDarkGreenButtonBrush");
        }

        private void Label_HowToAddFilter_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
            Label_HowToAddFilter.Foreground = (Brush)Application.Current.FindResource("evvetiaGreenButtonBrush");
        }
    }
}
