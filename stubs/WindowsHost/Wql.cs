// Stand-in Windows host: not part of the product. The WQL queries the product runs, answered from the
// host state: SELECT (projections, WHERE with = and LIKE, AND/OR, parentheses) over a class and its
// subclasses, and ASSOCIATORS OF {path} with ResultClass and Role.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace WindowsHost
{
    public class WqlResult
    {
        public List<XElement> Instances = new List<XElement>();

        /// <summary>
        /// The selected property names, or null for all of them.
        /// </summary>
        public List<string> Properties;
    }

    public static class Wql
    {
        public static WqlResult Run(XElement ns, string query)
        {
            Parser parser = new Parser(query);
            WqlResult result = new WqlResult();
            if (parser.TryKeyword("SELECT"))
            {
                if (!parser.TrySymbol("*"))
                {
                    result.Properties = new List<string>();
                    do { result.Properties.Add(parser.Identifier()); } while (parser.TrySymbol(","));
                }
                parser.Keyword("FROM");
                string className = parser.Identifier();
                Func<XElement, bool> condition = i => true;
                if (parser.TryKeyword("WHERE"))
                {
                    condition = parser.Expression();
                }
                parser.End();
                result.Instances = ns.Elements("Instance").Where(i => Cim.IsA(ns, (string)i.Attribute("Class"), className) && condition(i)).ToList();
                return result;
            }
            if (parser.TryKeyword("ASSOCIATORS"))
            {
                parser.Keyword("OF");
                string path = parser.Braced();
                Dictionary<string, string> filters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                if (parser.TryKeyword("WHERE"))
                {
                    while (!parser.AtEnd)
                    {
                        string name = parser.Identifier();
                        string value = null;
                        if (parser.TrySymbol("="))
                        {
                            value = parser.Identifier();
                        }
                        filters[name] = value;
                    }
                }
                XElement instance = Cim.Find(ns, Cim.ParsePath(path));
                if (instance == null)
                {
                    throw new System.Management.ManagementException(System.Management.ManagementStatus.NotFound, "Not found: " + path);
                }
                string resultClass, role;
                filters.TryGetValue("ResultClass", out resultClass);
                filters.TryGetValue("Role", out role);
                // Only ResultClass and Role are applied here; other ASSOCIATORS OF qualifiers such
                // as AssocClass, ResultRole or ClassDefsOnly are parsed and then ignored, unlike
                // WMI, which applies them.
                result.Instances = Cim.Associators(ns, instance, resultClass, role, null);
                return result;
            }
            // REFERENCES OF and every other query form fall through to InvalidQuery in this stub,
            // whereas WMI answers REFERENCES OF queries.
            throw new System.Management.ManagementException(System.Management.ManagementStatus.InvalidQuery, "Invalid query: " + query);
        }

        #region Parser
        private class Parser
        {
            private readonly string text;
            private int pos;

            internal Parser(string text)
            {
                this.text = text;
            }

            internal bool AtEnd
            {
                get { SkipSpace(); return pos >= text.Length; }
            }

            private void SkipSpace()
            {
                while (pos < text.Length && char.IsWhiteSpace(text[pos])) pos++;
            }

            private Exception Error()
            {
                return new System.Management.ManagementException(System.Management.ManagementStatus.InvalidQuery, "Invalid query: " + text);
            }

            internal bool TryKeyword(string keyword)
            {
                SkipSpace();
                if (string.Compare(text, pos, keyword, 0, keyword.Length, StringComparison.OrdinalIgnoreCase) == 0 &&
                    (pos + keyword.Length == text.Length || !IsNameChar(text[pos + keyword.Length])))
                {
                    pos += keyword.Length;
                    return true;
                }
                return false;
            }

            internal void Keyword(string keyword)
            {
                if (!TryKeyword(keyword)) throw Error();
            }

            internal bool TrySymbol(string symbol)
            {
                SkipSpace();
                if (string.CompareOrdinal(text, pos, symbol, 0, symbol.Length) == 0)
                {
                    pos += symbol.Length;
                    return true;
                }
                return false;
            }

            private static bool IsNameChar(char c)
            {
                return char.IsLetterOrDigit(c) || c == '_';
            }

            internal string Identifier()
            {
                SkipSpace();
                int start = pos;
                while (pos < text.Length && IsNameChar(text[pos])) pos++;
                if (start == pos) throw Error();
                return text.Substring(start, pos - start);
            }

            internal string Braced()
            {
                SkipSpace();
                if (pos >= text.Length || text[pos] != '{') throw Error();
                int end = text.LastIndexOf('}');
                if (end < pos) throw Error();
                string inner = text.Substring(pos + 1, end - pos - 1);
                pos = end + 1;
                return inner;
            }

            internal void End()
            {
                if (!AtEnd) throw Error();
            }

            internal Func<XElement, bool> Expression()
            {
                Func<XElement, bool> left = AndExpression();
                while (TryKeyword("OR"))
                {
                    Func<XElement, bool> a = left, b = AndExpression();
                    left = i => a(i) || b(i);
                }
                return left;
            }

            private Func<XElement, bool> AndExpression()
            {
                Func<XElement, bool> left = Term();
                while (TryKeyword("AND"))
                {
                    Func<XElement, bool> a = left, b = Term();
                    left = i => a(i) && b(i);
                }
                return left;
            }

            private Func<XElement, bool> Term()
            {
                if (TrySymbol("("))
                {
                    Func<XElement, bool> inner = Expression();
                    if (!TrySymbol(")")) throw Error();
                    return inner;
                }
                return Comparison();
            }

            /// <summary>
            /// Only = and LIKE are accepted as comparisons; WMI also takes &lt;, &gt;, &lt;=,
            /// &gt;=, &lt;&gt;, !=, IS NULL and NOT, which throw InvalidQuery here.
            /// </summary>
            private Func<XElement, bool> Comparison()
            {
                string name = Identifier();
                if (TryKeyword("LIKE"))
                {
                    string pattern = Convert.ToString(Literal(), CultureInfo.InvariantCulture);
                    Regex regex = LikeRegex(pattern);
                    return i => { object v = Value(i, name); return v != null && regex.IsMatch(Convert.ToString(v, CultureInfo.InvariantCulture)); };
                }
                if (!TrySymbol("=")) throw Error();
                object literal = Literal();
                return i => Equal(Value(i, name), literal);
            }

            private object Literal()
            {
                SkipSpace();
                if (pos >= text.Length) throw Error();
                char c = text[pos];
                if (c == '\'' || c == '"')
                {
                    pos++;
                    StringBuilder sb = new StringBuilder();
                    while (pos < text.Length && text[pos] != c)
                    {
                        if (text[pos] == '\\' && pos + 1 < text.Length) pos++;
                        sb.Append(text[pos++]);
                    }
                    if (pos >= text.Length) throw Error();
                    pos++;
                    return sb.ToString();
                }
                // Anything that is not a quoted string must parse as a decimal, so the TRUE, FALSE
                // and NULL literals that WMI accepts throw InvalidQuery in this stub.
                int start = pos;
                while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '-' || text[pos] == '.')) pos++;
                decimal number;
                if (!decimal.TryParse(text.Substring(start, pos - start), NumberStyles.Number, CultureInfo.InvariantCulture, out number)) throw Error();
                return number;
            }

            private static object Value(XElement instance, string name)
            {
                XElement p = HostState.Property(instance, name);
                return p == null ? null : Cim.Read(p);
            }

            private static bool Equal(object value, object literal)
            {
                if (value == null)
                {
                    return false;
                }
                if (literal is decimal)
                {
                    decimal number;
                    return decimal.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out number) && number == (decimal)literal;
                }
                return string.Equals(Convert.ToString(value, CultureInfo.InvariantCulture), (string)literal, StringComparison.OrdinalIgnoreCase);
            }

            private static Regex LikeRegex(string pattern)
            {
                StringBuilder sb = new StringBuilder("^");
                for (int i = 0; i < pattern.Length; i++)
                {
                    char c = pattern[i];
                    // Only % and _ act as wildcards; WMI's LIKE also treats [ ] as a character set
                    // or range, but here brackets are escaped and matched as literal characters.
                    if (c == '%') sb.Append(".*");
                    else if (c == '_') sb.Append('.');
                    else sb.Append(Regex.Escape(c.ToString()));
                }
                return new Regex(sb.Append('$').ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline);
            }
        }
        #endregion
    }
}
