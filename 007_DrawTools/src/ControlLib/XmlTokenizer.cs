/*
 * Splits an XML string into a flat list of typed tokens in one left-to-right pass. XmlToken
 * carries each token's text, its start offset in the input and its XmlTokenType. Tokenize hands
 * the string to LoopTokenize, whose state flags decide whether the current character belongs to
 * plain text, a tag name, an attribute, a quoted value or a comment. No tree is built and
 * malformed input is not rejected; whatever is still pending at the end is flushed as a final
 * token.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ControlLib
{
    /// <summary>
    /// Plain data holder; Index is a character offset into the string passed to Tokenize, counted
    /// including any skipped byte-order mark.
    /// </summary>
    [ComVisible(false)]
    public class XmlToken
    {
        string text;
        int index;
        XmlTokenType type;

        public XmlToken() { }

        public XmlToken(string text, int index, XmlTokenType type)
        {
            this.text = text;
            this.index = index;
            this.type = type;
        }

        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        public XmlTokenType Type
        {
            get { return type; }
            set { type = value; }
        }
    }

    [ComVisible(false)]
    public class XmlTokenizer
    {
        /// <summary>
        /// Returns a new list on each call; an empty string gives an empty list and a null string
        /// throws at str.Length.
        /// </summary>
        public static List<XmlToken> Tokenize(string str)
        {
            return LoopTokenize(str);
        }

        static List<XmlToken> LoopTokenize(string str)
        {
            // pending collects the current run of characters and index holds its start offset. The
            // four flags track whether the scan is inside a tag, a comment, a quoted value, or the
            // attribute part of a tag.
            List<char> pending = new List<char>();
            List<XmlToken> result = new List<XmlToken>();

            int index = 0;
            bool elementStart = false;
            bool commentStart = false;
            bool inValue = false;
            bool inAttributes = false;

            for (int i = 0; i < str.Length; i++)
            {
                char ch = str[i];
                // The byte-order mark is dropped, but offsets still count it because i advances
                // over it.
                if (ch == '\uFEFF')
                    continue;

                // An entity reference first flushes any pending run, typed by the same flag rules
                // as the end-of-input flush, so "a&amp;b" inside quotes yields Value "a", Escape
                // "&amp;" and Value "b".
                if (ch == '&')
                {
                    if (pending.Count > 0)
                    {
                        XmlToken token0 = new XmlToken();
                        token0.Index = index;
                        token0.Text = new string(pending.ToArray()); ;
                        result.Add(token0);
                        pending.Clear();

                        if (inValue)
                            token0.Type = XmlTokenType.Value;
                        else if (commentStart)
                            token0.Type = XmlTokenType.Comment;
                        else if (elementStart)
                        {
                            if (inAttributes)
                                token0.Type = XmlTokenType.Attribute;
                            else
                                token0.Type = XmlTokenType.Element;
                        }
                        else
                            token0.Type = XmlTokenType.None;
                    }

                    pending.Add('&');
                    XmlToken token1 = new XmlToken();
                    token1.Type = XmlTokenType.Escape;
                    // Index records the '&' itself, then i moves past it. "&amp;" becomes one
                    // Escape token of five characters; a run without ';' ends at the first
                    // non-alphanumeric character.
                    token1.Index = i++;
                    for (; i < str.Length && (Char.IsLetterOrDigit(str[i])); i++)
                    {
                        pending.Add(str[i]);
                    }
                    if (i < str.Length && str[i] == ';')
                    {
                        pending.Add(';');
                        i++;
                    }
                    token1.Text = new string(pending.ToArray()); ;
                    pending.Clear();
                    result.Add(token1);
                    // Steps back one because the for loop's i++ would otherwise skip the character
                    // after the escape.
                    i--;
                    continue;
                }
                
                if(!inValue)
                {
                    if (!commentStart)
                    {
                        // Inside a tag, runs of letters and digits become Element names until the
                        // first whitespace and Attribute names after it; every other
                        // non-whitespace character is emitted as its own SpecialChar token. So in
                        // "<a xml:lang" the tail yields Attribute "xml", SpecialChar ":" and
                        // Attribute "lang".
                        if (elementStart)
                        {
                            if (Char.IsLetterOrDigit(ch))
                            {
                                if (pending.Count == 0)
                                    index = i;
                                pending.Add(ch);
                                continue;
                            }
                            else if (pending.Count > 0)
                            {
                                XmlToken token = new XmlToken();
                                token.Text = new string(pending.ToArray());
                                pending.Clear();
                                token.Index = index;
                                if (inAttributes)
                                    token.Type = XmlTokenType.Attribute;
                                else
                                    token.Type = XmlTokenType.Element;
                                result.Add(token);
                            }

                            // Recognises "<!--": the "<" and "!" were already emitted as
                            // SpecialChar tokens, i++ skips the second '-', and the first '-'
                            // still falls through to the SpecialChar step below before comment
                            // mode takes over.
                            if (ch == '-' && (i - 2 >= 0 && i + 1 < str.Length) && str[i - 2] == '<' && str[i - 1] == '!' && str[i + 1] == '-')
                            {
                                elementStart = false;
                                commentStart = true;
                                i++;
                            }
                            else if (ch == '>')
                            {
                                elementStart = false;
                                inAttributes = false;
                            }
                            else if (ch == '<')
                            {
                                inAttributes = false;
                            }
                            else if (ch == '\"')
                            {
                                // Only a double quote opens a value; the opening quote is also
                                // emitted as a SpecialChar below, while the closing quote is
                                // consumed by the value branch without a token of its own.
                                inValue = true;
                            }

                            // Whitespace produces no token; its only effect is to switch later
                            // names in this tag to Attribute.
                            if (Char.IsWhiteSpace(ch))
                                inAttributes = true;
                            else
                            {
                                XmlToken token = new XmlToken(ch.ToString(), i, XmlTokenType.SpecialChar);
                                result.Add(token);
                            }
                        }
                        else
                        {
                            // Outside tags every character except '<' is collected, whitespace
                            // included, and a '<' flushes the run as a None token before the "<"
                            // SpecialChar.
                            if (ch == '<')
                            {
                                if (pending.Count > 0)
                                {
                                    XmlToken token = new XmlToken();
                                    token.Index = index;
                                    token.Text = new string(pending.ToArray());
                                    token.Type = XmlTokenType.None;
                                    result.Add(token);
                                    pending.Clear();
                                }

                                elementStart = true;
                                result.Add(new XmlToken("<", i, XmlTokenType.SpecialChar));
                            }
                            else
                            {
                                if (pending.Count == 0)
                                    index = i;

                                pending.Add(ch);
                            }
                        }
                    }
                    else
                    {
                        // Comment characters, including the first '-' of the closing "-->",
                        // accumulate into one Comment token; "<!-- c -->" gives the Comment " c -"
                        // starting at offset 4, and the "->" is skipped by i += 2.
                        if (pending.Count == 0)
                            index = i;
                        pending.Add(ch);

                        if (i + 2 < str.Length)
                        {
                            if (ch == '-' && str[i + 1] == '-' && str[i + 2] == '>')
                            {
                                commentStart = false;
                                i += 2;
                            }
                        }
                        else
                        {
                            // Within the last two characters no "-->" can follow, so the comment
                            // is closed and flushed as it stands.
                            commentStart = false;
                        }

                        if (!commentStart)
                        {
                            XmlToken token = new XmlToken();
                            token.Type = XmlTokenType.Comment;
                            token.Index = index;
                            token.Text = new string(pending.ToArray());
                            result.Add(token);
                            pending.Clear();
                            continue;
                        }
                        else
                            continue;
                    }
                }
                else 
                {
                    // Inside quotes everything up to the next double quote is one Value token; an
                    // empty value "" still yields a Value token with empty text at the closing
                    // quote's offset.
                    if (pending.Count == 0)
                        index = i;

                    if (ch == '\"')
                    {
                        inValue = false;
                        XmlToken token = new XmlToken();
                        token.Type = XmlTokenType.Value;
                        token.Index = index;
                        token.Text = new string(pending.ToArray());
                        result.Add(token);
                        pending.Clear();
                    }
                    else
                        pending.Add(ch);
                }
                
            }

            // Flushes an unfinished run, typing it by whichever state the scan ended in, so
            // unclosed quotes or tags still produce Value, Attribute or Element tokens.
            if (pending.Count > 0)
            {
                XmlToken token0 = new XmlToken();
                token0.Index = index;
                token0.Text = new string(pending.ToArray()); ;
                result.Add(token0);
                pending.Clear();

                if (inValue)
                    token0.Type = XmlTokenType.Value;
                else if (commentStart)
                    token0.Type = XmlTokenType.Comment;
                else if (elementStart)
                {
                    if (inAttributes)
                        token0.Type = XmlTokenType.Attribute;
                    else
                        token0.Type = XmlTokenType.Element;
                }
                else
                    token0.Type = XmlTokenType.None;
            }

            return result;
        }
    }
}
