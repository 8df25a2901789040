// Stand-in for the WPF part of Caliburn.Micro (not served here): Message.Attach, which calls a
// method of the view model when an element raises an event.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://www.caliburnproject.org", "Caliburn.Micro")]

namespace Caliburn.Micro
{
    /// <summary>
    /// Message.Attach: messages parted by ';', each "[Event Name] = [Action Method(arguments)]",
    /// "[Action Method(arguments)]" or "Method(arguments)". Without an event, a button's or menu
    /// item's Click, or else the element's MouseLeftButtonUp. An argument is $source or $this (the
    /// element), $eventArgs, $dataContext (the element's DataContext) or a literal ('text', a
    /// number, true or false).
    /// </summary>
    public static class Message
    {
        private static readonly Regex Syntax = new Regex(@"^(\[Event\s+(?<event>\w+)\]\s*=\s*)?(\[Action\s+)?(?<method>\w+)\s*(\((?<arguments>[^)]*)\))?\s*\]?$");

        public static readonly DependencyProperty AttachProperty = DependencyProperty.RegisterAttached(
            "Attach", typeof(string), typeof(Message), new PropertyMetadata(null, OnAttachChanged));

        public static string GetAttach(DependencyObject element)
        {
            return (string)element.GetValue(AttachProperty);
        }

        public static void SetAttach(DependencyObject element, string value)
        {
            element.SetValue(AttachProperty, value);
        }

        static void OnAttachChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            StringSplitOptions options = StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries;
            foreach (string text in ((string)e.NewValue ?? "").Split(';', options))
            {
                Match match = Syntax.Match(text);
                if (!match.Success)
                    throw new FormatException("Message.Attach: " + text);
                string eventName = match.Groups["event"].Success ? match.Groups["event"].Value
                    : element is ButtonBase || element is MenuItem ? "Click" : "MouseLeftButtonUp";
                Trigger trigger = new Trigger
                {
                    Element = element,
                    Method = match.Groups["method"].Value,
                    Arguments = match.Groups["arguments"].Value.Split(',', options)
                };
                EventInfo eventInfo = element.GetType().GetEvent(eventName);
                eventInfo.AddEventHandler(element, Delegate.CreateDelegate(eventInfo.EventHandlerType, trigger, typeof(Trigger).GetMethod("Fire")));
            }
        }

        /// <summary>
        /// One message of an element: on the event, calls the method on the first DataContext from
        /// the element up that has it, with as many parameters as the message has arguments.
        /// </summary>
        class Trigger
        {
            public DependencyObject Element;
            public string Method;
            public string[] Arguments;

            public void Fire(object sender, EventArgs eventArgs)
            {
                for (DependencyObject current = Element; current != null;
                    current = current is Visual ? VisualTreeHelper.GetParent(current) : LogicalTreeHelper.GetParent(current))
                {
                    object target = (current as FrameworkElement)?.DataContext;
                    MethodInfo method = target?.GetType().GetMethods().FirstOrDefault(m => m.Name == Method && m.GetParameters().Length == Arguments.Length);
                    if (method != null)
                    {
                        method.Invoke(target, method.GetParameters().Select((p, i) => GetArgument(Arguments[i], p.ParameterType, eventArgs)).ToArray());
                        return;
                    }
                }
            }

            object GetArgument(string text, Type type, EventArgs eventArgs)
            {
                switch (text.ToLowerInvariant())
                {
                    case "$source":
                    case "$this":
                        return Element;
                    case "$eventargs":
                        return eventArgs;
                    case "$datacontext":
                        return (Element as FrameworkElement)?.DataContext;
                }
                return Convert.ChangeType(text.Trim('\''), type, CultureInfo.InvariantCulture);
            }
        }
    }
}
