/*
 * Turns a lightly marked-up string into WPF inlines. Setting FormattedText clears the block's
 * Inlines and refills them from a recursive parser. The parser maps [b], [i] and [u] pairs to
 * Bold, Italic and Underline spans and [nl/] to a line break, and leaves every other bracketed
 * token and plain stretch as a Run. The block also reports itself to UI Automation as a control
 * element.
 */
namespace Fusion.UI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Documents;

    /// <summary>
    /// Text block proivding extended text formatting.
    /// </summary>
    [Description("Extended text block control. Provides text formatting support.")]
    [Category("Controls")]
    public class ExtendedTextBlock : TextBlock
    {
        /// <summary>
        /// Identifies the <see cref="FormattedText" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty FormattedTextProperty = DependencyProperty.Register(
            "FormattedText",
            typeof(string),
            typeof(ExtendedTextBlock),
            new PropertyMetadata(string.Empty, OnFormattedTextChanged));

        /// <summary>
        /// Gets or sets the text with minimal formatting.
        /// </summary>
        [Category("Common")]
        public string FormattedText
        {
            get
            {
                return (string)this.GetValue(ExtendedTextBlock.FormattedTextProperty);
            }

            set
            {
                this.SetValue(ExtendedTextBlock.FormattedTextProperty, value);
            }
        }

        /// <inheritdoc/>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // The nested peer makes the block count as a control element, so automation clients
            // that walk only the control view still see its text.
            return new AutomatableTextBlockAutomationPeer(this);
        }

        /// <summary>
        /// Walks the text with cursor as the first unconsumed index and yields inlines lazily, and
        /// the caller's AddRange enumerates them. A closed span's inner text is parsed by a
        /// recursive call, so different tags nest. Example: "a[b]x[/b]" yields Run("a"), finds
        /// "[b]" at 1 to 3 and its closing tag at 5, wraps Parse("x") in a Bold, and moves cursor
        /// to 9, the end. Null or empty text yields nothing.
        /// </summary>
        private static IEnumerable<Inline> Parse(string text)
        {
            int cursor = 0;

            if (!string.IsNullOrEmpty(text))
            {
                while (cursor < text.Length)
                {
                    int startOfToken = text.IndexOf('[', cursor);

                    // IndexOf returns -1 when no '[' is left, which is the only way startOfToken
                    // can fall below cursor; the remainder is then plain text.
                    if (startOfToken < cursor)
                    {
                        yield return new Run(text.Substring(cursor));
                        break;
                    }

                    if (startOfToken > cursor)
                    {
                        yield return new Run(text.Substring(cursor, startOfToken - cursor));
                        cursor = startOfToken;
                    }

                    int endOfToken = text.IndexOf(']', startOfToken);

                    // An opening bracket with no ']' after it ends parsing, and it is kept
                    // verbatim together with the rest of the text.
                    if (endOfToken <= startOfToken)
                    {
                        yield return new Run(text.Substring(cursor));
                        break;
                    }

                    // The pre-increment makes endOfToken point just past ']', so the token
                    // includes both brackets and endOfToken is where the span content or the next
                    // text begins.
                    string token = text.Substring(startOfToken, ++endOfToken - startOfToken);

                    switch (token)
                    {
                        case "[b]":
                        {
                            // The first closing tag after the opening one ends the span, so the
                            // same tag cannot nest. In "[b]a[b]c[/b][/b]" the inner "[b]" becomes
                            // literal text and the last "[/b]" is output as a Run.
                            int startOfEnd = text.IndexOf("[/b]", endOfToken);

                            if (startOfEnd >= endOfToken)
                            {
                                Bold strong = new Bold();

                                strong.Inlines.AddRange(Parse(text.Substring(endOfToken, startOfEnd - endOfToken)));

                                yield return strong;

                                cursor = startOfEnd + "[/b]".Length;
                                continue;
                            }

                            break;
                        }

                        case "[i]":
                        {
                            int startOfEnd = text.IndexOf("[/i]", endOfToken);

                            if (startOfEnd >= endOfToken)
                            {
                                Italic emphasis = new Italic();

                                emphasis.Inlines.AddRange(Parse(text.Substring(endOfToken, startOfEnd - endOfToken)));

                                yield return emphasis;

                                cursor = startOfEnd + "[/i]".Length;
                                continue;
                            }

                            break;
                        }

                        case "[u]":
                        {
                            int startOfEnd = text.IndexOf("[/u]", endOfToken);

                            if (startOfEnd >= endOfToken)
                            {
                                Underline line = new Underline();

                                line.Inlines.AddRange(Parse(text.Substring(endOfToken, startOfEnd - endOfToken)));

                                yield return line;

                                cursor = startOfEnd + "[/u]".Length;
                                continue;
                            }

                            break;
                        }

                        case "[nl/]":
                        {
                            yield return new LineBreak();

                            cursor = endOfToken;
                            continue;
                        }
                    }

                    // Unknown tokens such as "[x]", and opening tags that were never closed, are
                    // kept as literal text, and parsing resumes right after the token.
                    yield return new Run(token);

                    cursor = endOfToken;
                }
            }
        }

        private static void OnFormattedTextChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            ((ExtendedTextBlock)element).FormattedTextToInline();
        }

        private void FormattedTextToInline()
        {
            // Clearing first makes each change of FormattedText replace the whole content rather
            // than append to it.
            this.Inlines.Clear();
            this.Inlines.AddRange(Parse(this.FormattedText));
        }

        private class AutomatableTextBlockAutomationPeer : TextBlockAutomationPeer
        {
            public AutomatableTextBlockAutomationPeer(TextBlock owner)
                : base(owner)
            {
            }

            protected override bool IsControlElementCore()
            {
                return true;
            }
        }
    }
}
