/*
 * Splits text into plain pieces and link-like pieces with a regular expression, then appends each
 * piece to a Paragraph as a Run. Link pieces are drawn blue and underlined with a hand cursor, and
 * get ToLink as their left-click handler. ToLink reads the piece back from the clicked Run's Tag
 * and opens it through the shell when it forms an http or https address. Font settings for each
 * Run come from SetFont with the given FontClass.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Input;
using System.Diagnostics;

namespace TelroNor.ChatRichTextBox {
    class HyperLinkText {
        /// <summary>
        /// 接收输入的文本框文字，自动匹配网址并设置为超链接，修改至文本框中
        /// </summary>
        public static void SetHyperText(string text, Paragraph para, FontClass fontclass) {
            string regstring = "([a-zA-z0-9\\.\\/]+\\:\\/\\/)?[a-zA-Z0-9]+\\.[a-zA-Z0-9\\-\\_]+[a-zA-Z0-9\\/\\-\\_\\.]*";
            Regex reg = new Regex(regstring, RegexOptions.IgnoreCase);
            MatchCollection match = reg.Matches(text);
            if (match.Count > 0) {
                List<String> resultstring = new List<string>();
                List<Boolean> isUrlString = new List<bool>();
                // resultstring and isUrlString are parallel lists that alternate plain, link,
                // plain, and so on, ending with plain; an edge piece is an empty string when the
                // text starts or ends with a link.
                resultstring.Add(text.Substring(0, match[0].Index));
                isUrlString.Add(false);
                resultstring.Add(text.Substring(match[0].Index, match[0].Length));
                isUrlString.Add(true);
                for (int i = 1; i < match.Count; i++) {
                    // The plain piece between two links runs from the end of the previous match to
                    // the start of this one; regex matches never overlap, so len is not negative.
                    int afterFirstInsertstartIndex = match[i - 1].Index + match[i - 1].Length;
                    int len = match[i].Index - afterFirstInsertstartIndex;
                    resultstring.Add(text.Substring(afterFirstInsertstartIndex, len));
                    isUrlString.Add(false);
                    resultstring.Add(text.Substring(match[i].Index, match[i].Length));
                    isUrlString.Add(true);
                }
                resultstring.Add(text.Substring(match[match.Count - 1].Index + match[match.Count - 1].Length));
                isUrlString.Add(false);
                for (int i = 0; i < resultstring.Count; i++) {
                    Run run = new Run();
                    // Tag keeps the raw piece so ToLink can recover it from the clicked Run.
                    run.Tag = resultstring[i];
                    run.Text = resultstring[i];
                    if (isUrlString[i]) {
                        run.Foreground = Brushes.Blue;
                        run.Cursor = Cursors.Hand;
                        run.TextDecorations = TextDecorations.Underline;
                        run.MouseLeftButtonDown += ToLink;
                        run = SetFont.SetRunFont(run, fontclass);
                    } else {
                        run = SetFont.SetRunFontEx(run, fontclass);
                    }
                    para.Inlines.Add(run);
                }
            } else {
                Run r = new System.Windows.Documents.Run();
                r.Text = text;
                r = SetFont.SetRunFontEx(r, fontclass);
                para.Inlines.Add(r);
            }
        }
        public static void ToLink(object sender, MouseButtonEventArgs e) {
            var url = ((Run)sender).Tag as string;
            try {
                if (string.IsNullOrEmpty(url)) {
                    return;
                }
                if (!url.Contains("://")) {
                    url = "http://" + url;
                }
                Uri uri;
                // Only absolute http or https addresses are opened; anything else is ignored.
                if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)) {
                    return;
                }
                // Any exception thrown inside the try block is discarded by the empty catch.
                System.Diagnostics.Process.Start(uri.AbsoluteUri);
            } catch { }
        }
    }
}
