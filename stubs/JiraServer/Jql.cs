// Stand-in for a Jira server: a small JQL parser and evaluator over the stored issues.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace JiraServer
{
    /// <summary>
    /// Turns a JQL string into a predicate over an issue's field values and an ORDER BY list of
    /// field ids with descending flags, raising JqlException on parse errors.
    /// </summary>
    public class JqlException : Exception
    {
        public JqlException(string message) : base(message) { }
    }

    /// <summary>A parsed JQL query: a filter and an ORDER BY list.</summary>
    public class Jql
    {
        public Func<Func<string, IEnumerable<string>>, bool> Filter = v => true;
        public List<KeyValuePair<string, bool>> OrderBy = new List<KeyValuePair<string, bool>>();

        private readonly List<string> _tokens;
        private int _pos;
        private readonly Func<string, string> _resolveField;

        private Jql(string text, Func<string, string> resolveField)
        {
            _resolveField = resolveField;
            _tokens = Regex.Matches(text ?? "", "\"(?:[^\"\\\\]|\\\\.)*\"|'[^']*'|!=|!~|>=|<=|[=~<>(),]|[^\\s=!~<>(),\"']+")
                .Cast<Match>().Select(m => m.Value).ToList();
        }

        /// <summary>Parses a query; resolveField maps a field name to its id, or returns null for an unknown field.</summary>
        public static Jql Parse(string text, Func<string, string> resolveField)
        {
            var jql = new Jql(text, resolveField);
            if (jql._tokens.Count > 0 && !jql.IsWord("order"))
            {
                jql.Filter = jql.ParseOr();
            }
            if (jql.IsWord("order"))
            {
                jql._pos++;
                jql.ExpectWord("by");
                do
                {
                    var field = jql.FieldId(jql.Next());
                    bool desc = false;
                    if (jql.IsWord("asc") || jql.IsWord("desc"))
                    {
                        desc = jql.Next().Equals("desc", StringComparison.OrdinalIgnoreCase);
                    }
                    jql.OrderBy.Add(new KeyValuePair<string, bool>(field, desc));
                }
                while (jql.Accept(","));
            }
            if (jql._pos < jql._tokens.Count)
            {
                throw new JqlException($"Error in the JQL Query: Expecting either 'OR' or 'AND' but got '{jql._tokens[jql._pos]}'.");
            }
            return jql;
        }

        private bool IsWord(string word) => _pos < _tokens.Count && _tokens[_pos].Equals(word, StringComparison.OrdinalIgnoreCase);

        private bool Accept(string word)
        {
            if (!IsWord(word)) return false;
            _pos++;
            return true;
        }

        private void ExpectWord(string word)
        {
            if (!Accept(word)) throw new JqlException($"Error in the JQL Query: Expecting '{word}' at position {_pos}.");
        }

        private string Next()
        {
            if (_pos >= _tokens.Count) throw new JqlException("Error in the JQL Query: The query ended unexpectedly.");
            return _tokens[_pos++];
        }

        private string FieldId(string name)
        {
            var id = _resolveField(Unquote(name));
            if (id == null) throw new JqlException($"Field '{Unquote(name)}' does not exist or you do not have permission to view it.");
            return id;
        }

        private static string Unquote(string s) =>
            s.Length >= 2 && (s[0] == '"' || s[0] == '\'') ? s.Substring(1, s.Length - 2).Replace("\\\"", "\"") : s;

        private Func<Func<string, IEnumerable<string>>, bool> ParseOr()
        {
            var left = ParseAnd();
            while (Accept("or"))
            {
                var l = left; var r = ParseAnd();
                left = v => l(v) || r(v);
            }
            return left;
        }

        private Func<Func<string, IEnumerable<string>>, bool> ParseAnd()
        {
            var left = ParseUnary();
            while (Accept("and"))
            {
                var l = left; var r = ParseUnary();
                left = v => l(v) && r(v);
            }
            return left;
        }

        private Func<Func<string, IEnumerable<string>>, bool> ParseUnary()
        {
            if (Accept("not"))
            {
                var inner = ParseUnary();
                return v => !inner(v);
            }
            if (Accept("("))
            {
                var inner = ParseOr();
                if (!Accept(")")) throw new JqlException("Error in the JQL Query: Expecting ')'.");
                return inner;
            }
            return ParseClause();
        }

        private Func<Func<string, IEnumerable<string>>, bool> ParseClause()
        {
            var field = FieldId(Next());
            bool negate = Accept("not");
            if (Accept("in"))
            {
                if (!Accept("(")) throw new JqlException("Error in the JQL Query: Expecting '(' after IN.");
                var values = new List<string>();
                do { values.Add(Unquote(Next())); } while (Accept(","));
                if (!Accept(")")) throw new JqlException("Error in the JQL Query: Expecting ')'.");
                return v => v(field).Any(x => values.Any(y => Same(x, y))) != negate;
            }
            if (Accept("is"))
            {
                bool not = Accept("not");
                if (!Accept("empty") && !Accept("null")) throw new JqlException("Error in the JQL Query: Expecting EMPTY.");
                return v => v(field).Any() == not;
            }
            if (negate) throw new JqlException("Error in the JQL Query: Expecting IN after NOT.");
            // Only the operators in the switch below are accepted. Jira's WAS and CHANGED
            // operators, and functions such as currentUser(), make this stub throw, while Jira
            // supports them.
            var op = Next();
            var value = Unquote(Next());
            switch (op)
            {
                // Here = compares any field case-insensitively as plain text, while Jira rejects =
                // on text fields such as summary.
                case "=": return v => v(field).Any(x => Same(x, value));
                case "!=": return v => !v(field).Any(x => Same(x, value));
                // Here ~ is a case-insensitive substring match after asterisks are trimmed from
                // both ends, while Jira runs a word-based full-text search.
                case "~": return v => v(field).Any(x => x.IndexOf(value.Trim('*'), StringComparison.OrdinalIgnoreCase) >= 0);
                case "!~": return v => !v(field).Any(x => x.IndexOf(value.Trim('*'), StringComparison.OrdinalIgnoreCase) >= 0);
                case ">": return v => v(field).Any(x => Compare(x, value) > 0);
                case "<": return v => v(field).Any(x => Compare(x, value) < 0);
                case ">=": return v => v(field).Any(x => Compare(x, value) >= 0);
                case "<=": return v => v(field).Any(x => Compare(x, value) <= 0);
                default: throw new JqlException($"Error in the JQL Query: The operator '{op}' is not supported.");
            }
        }

        private static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        /// <summary>Compares as numbers, as dates, or as text.</summary>
        public static int Compare(string a, string b)
        {
            if (double.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out var x) && double.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out var y))
                return x.CompareTo(y);
            if (DateTime.TryParse(a, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) && DateTime.TryParse(b, CultureInfo.InvariantCulture, DateTimeStyles.None, out var e))
                return d.CompareTo(e);
            var ka = Regex.Match(a ?? "", "^([A-Za-z][A-Za-z0-9_]*)-(\\d+)$");
            var kb = Regex.Match(b ?? "", "^([A-Za-z][A-Za-z0-9_]*)-(\\d+)$");
            if (ka.Success && kb.Success && ka.Groups[1].Value == kb.Groups[1].Value)
                return long.Parse(ka.Groups[2].Value).CompareTo(long.Parse(kb.Groups[2].Value));
            return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
