using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace WpfRichText.Ex.Controls
{
    /// <summary>
    /// An editable rich text box whose Text is the note as simple HTML markup: paragraphs as DIV
    /// (or P), line breaks as BR, and B, I and U for bold, italic and underline.
    /// </summary>
    public class RichTextEditor : UserControl
    {
        /// <summary>
        /// Matches an opening, closing or self-closing tag with one of the eight known names, in
        /// any case and with optional space before the end. Group 1 is a leading slash, group 2 the
        /// name and group 3 a trailing slash. A tag that has any attribute does not match, so it
        /// stays as text.
        /// </summary>
        private static readonly Regex MarkupTag = new Regex(@"<(/?)(HTML|BODY|DIV|P|B|I|U|BR)\s*(/?)>", RegexOptions.IgnoreCase);
        private readonly RichTextBox textBox;
        /// <summary>
        /// Holds the markup that Text returns: either the value given to the setter or the markup
        /// rebuilt after the latest edit.
        /// </summary>
        private string text;
        private bool loading;

        public RichTextEditor()
        {
            textBox = new RichTextBox { VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            textBox.TextChanged += new TextChangedEventHandler(textBox_TextChanged);
            ToolBar toolBar = new ToolBar();
            // CommandTarget sends each editing command to the text box, so the buttons act on its
            // selection.
            toolBar.Items.Add(new Button { Content = "B", FontWeight = FontWeights.Bold, Command = EditingCommands.ToggleBold, CommandTarget = textBox });
            toolBar.Items.Add(new Button { Content = "I", FontStyle = FontStyles.Italic, Command = EditingCommands.ToggleItalic, CommandTarget = textBox });
            toolBar.Items.Add(new Button { Content = new TextBlock { Text = "U", TextDecorations = TextDecorations.Underline }, Command = EditingCommands.ToggleUnderline, CommandTarget = textBox });
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(toolBar, Dock.Top);
            panel.Children.Add(toolBar);
            panel.Children.Add(textBox);
            Content = panel;
            // Starts with a document of one empty paragraph and a non-null text, since the
            // setter's empty case fills both.
            Text = "";
        }

        /// <summary>
        /// Gets or sets the note as markup. Markup that is set reads back as it was given until the
        /// user edits the text; an edited or empty editor reads back its document, wrapped in HTML
        /// and BODY, so an empty one gives "&lt;HTML&gt;&lt;BODY&gt;&lt;DIV /&gt;&lt;/BODY&gt;&lt;/HTML&gt;".
        /// </summary>
        public string Text
        {
            get { return text; }
            set
            {
                // Raised around the document swap so that textBox_TextChanged leaves text alone;
                // afterwards the given markup is stored as it is, and for null or empty input the
                // markup of the resulting one-paragraph document is stored.
                loading = true;
                textBox.Document = ToDocument(value ?? "");
                loading = false;
                text = string.IsNullOrEmpty(value) ? ToHtml(textBox.Document) : value;
            }
        }

        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!loading)
            {
                // Each user edit rebuilds the whole markup from the document.
                text = ToHtml(textBox.Document);
            }
        }

        /// <summary>
        /// Tags other than the known ones, and a lone &amp; or &lt;, stay as text.
        /// </summary>
        private static FlowDocument ToDocument(string html)
        {
            FlowDocument document = new FlowDocument();
            // Text goes into paragraph, which is null after a closing DIV or P until the next
            // block opens; start marks where the text after the last tag begins.
            Paragraph paragraph = null;
            // Counters rise on an opening tag and fall on a closing one, and only a count above
            // zero applies, so nested B tags stay bold until all of them are closed.
            int bold = 0, italic = 0, underline = 0, start = 0;
            foreach (Match tag in MarkupTag.Matches(html))
            {
                // The text before each tag is flushed with the formatting in force up to that tag.
                paragraph = AddText(document, paragraph, html.Substring(start, tag.Index - start), bold > 0, italic > 0, underline > 0);
                start = tag.Index + tag.Length;
                bool closing = tag.Groups[1].Value == "/";
                bool empty = tag.Groups[3].Value == "/";
                // Closing counts -1, self-closing 0 and opening +1, so in "<B>x<B/>y</B>" both x
                // and y are bold and the count is back at 0 only after the closing tag.
                int step = closing ? -1 : empty ? 0 : 1;
                // HTML and BODY match no case: they only split the text.
                switch (tag.Groups[2].Value.ToUpperInvariant())
                {
                    case "B":
                        bold += step;
                        break;
                    case "I":
                        italic += step;
                        break;
                    case "U":
                        underline += step;
                        break;
                    case "BR":
                        // A BR outside any paragraph opens one to hold the break.
                        paragraph = paragraph ?? AddParagraph(document);
                        paragraph.Inlines.Add(new LineBreak());
                        break;
                    case "DIV":
                    case "P":
                        // An opening DIV or P starts a new paragraph and a closing one ends the
                        // current one. A self-closing one adds an empty paragraph and leaves none
                        // open, which is how the "<DIV />" written for empty paragraphs reads
                        // back.
                        paragraph = closing ? null : AddParagraph(document);
                        if (empty)
                        {
                            paragraph = null;
                        }
                        break;
                }
            }
            // Flushes the text after the last tag; the returned paragraph is no longer needed.
            AddText(document, paragraph, html.Substring(start), bold > 0, italic > 0, underline > 0);
            // Empty or whitespace-only input leaves the document without blocks, so one empty
            // paragraph is added.
            if (document.Blocks.Count == 0)
            {
                AddParagraph(document);
            }
            return document;
        }

        private static Paragraph AddParagraph(FlowDocument document)
        {
            Paragraph paragraph = new Paragraph();
            document.Blocks.Add(paragraph);
            return paragraph;
        }

        /// <summary>
        /// Adds the decoded text to the paragraph, a new one if there is none, with each line end
        /// as a line break; white space between paragraphs is dropped.
        /// </summary>
        private static Paragraph AddText(FlowDocument document, Paragraph paragraph, string html, bool bold, bool italic, bool underline)
        {
            // Skips empty text, and also whitespace-only text while no paragraph is open, such as
            // the line ends between "</DIV>" and "<DIV>".
            if (html.Length == 0 || (paragraph == null && html.Trim().Length == 0))
            {
                return paragraph;
            }
            paragraph = paragraph ?? AddParagraph(document);
            // Entities are decoded before the split, so "&lt;" becomes "<" in the run. CRLF is
            // normalised first, so "a\r\nb" and "a\nb" both give the runs "a" and "b" with a
            // LineBreak between them.
            string[] lines = WebUtility.HtmlDecode(html).Replace("\r\n", "\n").Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                if (i > 0)
                {
                    paragraph.Inlines.Add(new LineBreak());
                }
                Run run = new Run(lines[i]);
                if (bold)
                {
                    run.FontWeight = FontWeights.Bold;
                }
                if (italic)
                {
                    run.FontStyle = FontStyles.Italic;
                }
                if (underline)
                {
                    run.TextDecorations = TextDecorations.Underline;
                }
                paragraph.Inlines.Add(run);
            }
            return paragraph;
        }

        private static string ToHtml(FlowDocument document)
        {
            StringBuilder html = new StringBuilder("<HTML><BODY>");
            WriteBlocks(document.Blocks, html);
            return html.Append("</BODY></HTML>").ToString();
        }

        private static void WriteBlocks(BlockCollection blocks, StringBuilder html)
        {
            foreach (Block block in blocks)
            {
                if (block is Paragraph)
                {
                    StringBuilder content = new StringBuilder();
                    WriteInlines(((Paragraph)block).Inlines, false, content);
                    html.Append(content.Length == 0 ? "<DIV />" : "<DIV>" + content + "</DIV>");
                }
                else if (block is Section)
                {
                    // Sections and list items are flattened into their paragraphs; blocks of any
                    // other kind add nothing.
                    WriteBlocks(((Section)block).Blocks, html);
                }
                else if (block is List)
                {
                    foreach (ListItem item in ((List)block).ListItems)
                    {
                        WriteBlocks(item.Blocks, html);
                    }
                }
            }
        }

        /// <summary>
        /// Bold and italic are inherited by the runs themselves; underline is carried down from
        /// the spans that set it.
        /// </summary>
        private static void WriteInlines(InlineCollection inlines, bool underline, StringBuilder html)
        {
            foreach (Inline inline in inlines)
            {
                // An inline counts as underlined if it, or any span that encloses it, carries an
                // underline decoration.
                bool underlined = underline || (inline.TextDecorations != null && inline.TextDecorations.Any(d => d.Location == TextDecorationLocation.Underline));
                Run run = inline as Run;
                if (inline is Span)
                {
                    WriteInlines(((Span)inline).Inlines, underlined, html);
                }
                else if (inline is LineBreak)
                {
                    html.Append("<BR />");
                }
                else if (run != null && run.Text.Length > 0)
                {
                    // The FontWeight comparison treats every weight from Bold upward, such as
                    // ExtraBold or Black, as bold.
                    bool bold = run.FontWeight >= FontWeights.Bold;
                    bool italic = run.FontStyle == FontStyles.Italic;
                    // Tags open in B, I, U order and close in reverse so that they nest; for
                    // example, a bold underlined run "a<b" gives "<B><U>a&lt;b</U></B>".
                    html.Append(bold ? "<B>" : "").Append(italic ? "<I>" : "").Append(underlined ? "<U>" : "");
                    html.Append(WebUtility.HtmlEncode(run.Text));
                    html.Append(underlined ? "</U>" : "").Append(italic ? "</I>" : "").Append(bold ? "</B>" : "");
                }
            }
        }
    }
}
