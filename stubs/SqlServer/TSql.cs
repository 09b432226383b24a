// Stand-in for SQL Server for the tests and the example: a TDS listener that hands batches to
// PostgreSQL. This file translates the T-SQL that the library sends into PostgreSQL, one small
// rule per construct. String literals are single tokens, so no rule ever changes their text.
using System;
using System.Collections.Generic;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>
    /// Turns a T-SQL batch into a list of statements for the PostgreSQL side. Tokenize splits the
    /// text into tokens that keep their leading whitespace and comments, then ParseBlock and
    /// ParseStatement cut the token list at ';', END, ELSE and IF EXISTS. MakeStatement turns each
    /// statement that does not start with SET into a SqlStatement: Rewrite runs its rules in a
    /// fixed order over one shared token list, and Render joins the tokens back into text. SET
    /// statements become SetStatement records, IF EXISTS blocks become IfStatement trees, and a
    /// UNION with '' or NULL select items gains per-branch text and a Typed callback. Syntax
    /// problems surface as exceptions whose messages read like SQL Server's.
    /// </summary>
    enum TokenKind { Word, Name, String, Number, Symbol }

    sealed class Token
    {
        public TokenKind Kind;
        public string Text;
        public string Space; // whitespace and comments before the token, kept as they were

        public Token(TokenKind kind, string text, string space)
        {
            Kind = kind;
            Text = text;
            Space = space;
        }

        public bool Is(string word)
        {
            return (Kind == TokenKind.Word || Kind == TokenKind.Symbol) && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase);
        }
    }

    abstract class Statement { }

    // A statement for PostgreSQL.
    sealed class SqlStatement : Statement
    {
        public string Sql;
        // Set for a UNION with '' or NULL select items (TSql.UnionLiterals): each branch alone, to be
        // described, and Typed, which gives Sql with those items converted to the branches' types.
        public List<string> Branches;
        public Func<List<Type[]>, string> Typed;
        public SqlStatement(string sql) { Sql = sql; }
    }

    // A SET statement: answered without going to PostgreSQL.
    sealed class SetStatement : Statement
    {
        public string Option;
        public bool On;
        public SetStatement(string option, bool on) { Option = option; On = on; }
    }

    // IF [NOT] EXISTS (...) branch [ELSE branch]: the condition runs first, then the chosen branch.
    sealed class IfStatement : Statement
    {
        public string Condition;
        public List<Statement> Then;
        public List<Statement> Else;
    }

    static class TSql
    {
        static readonly string[] StatementWords =
        {
            "SELECT", "INSERT", "UPDATE", "DELETE", "WITH", "CREATE", "DROP", "ALTER", "TRUNCATE", "SET",
            "IF", "BEGIN", "COMMIT", "ROLLBACK", "SAVEPOINT", "RELEASE", "DECLARE", "EXEC", "EXECUTE",
            "VALUES", "TABLE", "GRANT", "REVOKE", "DO", "CALL", "PRINT", "RETURN", "END", "ELSE"
        };

        static readonly string[] SelectListEnd =
        {
            "FROM", "INTO", "WHERE", "GROUP", "HAVING", "ORDER", "UNION", "EXCEPT", "INTERSECT", "LIMIT"
        };

        // Splits a batch into statements at ';' (and around IF ... BEGIN ... END blocks) and
        // translates each one.
        public static List<Statement> Translate(string batch)
        {
            List<Token> tokens = Tokenize(batch);
            int i = 0;
            List<Statement> statements = ParseBlock(tokens, ref i, false);
            if (i < tokens.Count)
                throw new Exception("Incorrect syntax near '" + tokens[i].Text + "'.");
            return statements;
        }

        static List<Token> Tokenize(string s)
        {
            List<Token> tokens = new List<Token>();
            int i = 0;
            while (i < s.Length)
            {
                int spaceStart = i;
                while (i < s.Length)
                {
                    if (char.IsWhiteSpace(s[i]))
                        i++;
                    else if (s[i] == '-' && i + 1 < s.Length && s[i + 1] == '-')
                    {
                        while (i < s.Length && s[i] != '\n')
                            i++;
                    }
                    else if (s[i] == '/' && i + 1 < s.Length && s[i + 1] == '*')
                    {
                        int end = s.IndexOf("*/", i + 2, StringComparison.Ordinal);
                        i = end < 0 ? s.Length : end + 2;
                    }
                    else
                        break;
                }
                string space = s.Substring(spaceStart, i - spaceStart);
                if (i >= s.Length)
                    break;

                int start = i;
                char c = s[i];
                TokenKind kind;
                if (c == '\'')
                {
                    kind = TokenKind.String;
                    i = EndOfQuoted(s, i, '\'');
                }
                else if (c == '"')
                {
                    // Double quotes always give a name here, whatever SET QUOTED_IDENTIFIER says.
                    // With that option OFF, SQL Server reads "..." as a string literal.
                    kind = TokenKind.Name;
                    i = EndOfQuoted(s, i, '"');
                }
                else if (c == '[')
                {
                    kind = TokenKind.Name;
                    i = EndOfQuoted(s, i, ']');
                }
                else if (char.IsLetter(c) || c == '_' || c == '@' || c == '#')
                {
                    kind = TokenKind.Word;
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '@' || s[i] == '#' || s[i] == '$'))
                        i++;
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < s.Length && char.IsDigit(s[i + 1])))
                {
                    // There is no binary constant here. SQL Server reads 0x1F as one varbinary
                    // value, but this splits it into the number 0 and the word x1F, which Render
                    // then separates with a space.
                    kind = TokenKind.Number;
                    while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.'))
                        i++;
                    if (i < s.Length && (s[i] == 'e' || s[i] == 'E'))
                    {
                        i++;
                        if (i < s.Length && (s[i] == '+' || s[i] == '-'))
                            i++;
                        while (i < s.Length && char.IsDigit(s[i]))
                            i++;
                    }
                }
                else
                {
                    kind = TokenKind.Symbol;
                    string two = i + 1 < s.Length ? s.Substring(i, 2) : "";
                    i += (two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "::" || two == "||") ? 2 : 1;
                }
                tokens.Add(new Token(kind, s.Substring(start, i - start), space));
            }
            return tokens;
        }

        // Index after a quoted token opened at s[i]; a doubled closing character is an escape.
        static int EndOfQuoted(string s, int i, char close)
        {
            i++;
            while (i < s.Length)
            {
                if (s[i] == close)
                {
                    if (i + 1 < s.Length && s[i + 1] == close)
                        i += 2;
                    else
                        return i + 1;
                }
                else
                    i++;
            }
            throw new Exception("Unclosed quotation mark in the SQL text.");
        }

        static List<Statement> ParseBlock(List<Token> t, ref int i, bool inBlock)
        {
            List<Statement> list = new List<Statement>();
            while (i < t.Count)
            {
                if (t[i].Is(";"))
                {
                    i++;
                    continue;
                }
                if (t[i].Is("END"))
                {
                    if (inBlock)
                        break;
                    throw new Exception("Incorrect syntax near the keyword 'END'.");
                }
                // A bare procedure call is recognised only first in the batch (after SqlClient's SETs).
                bool first = !inBlock && list.TrueForAll(s => s is SetStatement);
                list.Add(ParseStatement(t, ref i, first));
            }
            return list;
        }

        static bool IsIfExists(List<Token> t, int i)
        {
            if (!t[i].Is("IF"))
                return false;
            int j = i + 1;
            if (j < t.Count && t[j].Is("NOT"))
                j++;
            return j + 1 < t.Count && t[j].Is("EXISTS") && t[j + 1].Is("(");
        }

        static Statement ParseStatement(List<Token> t, ref int i, bool first)
        {
            if (IsIfExists(t, i))
            {
                i++;
                int start = i;
                while (!t[i].Is("("))
                    i++;
                i = SkipParens(t, i);
                IfStatement stmt = new IfStatement();
                stmt.Condition = Render(Rewrite(t.GetRange(start, i - start), false)).Trim();
                stmt.Then = ParseBranch(t, ref i);
                stmt.Else = new List<Statement>();
                if (i < t.Count && t[i].Is("ELSE"))
                {
                    i++;
                    stmt.Else = ParseBranch(t, ref i);
                }
                return stmt;
            }

            int begin = i;
            int depth = 0;
            int caseDepth = 0;
            for (; i < t.Count; i++)
            {
                Token tok = t[i];
                if (depth == 0 && caseDepth == 0 && i > begin)
                {
                    if (tok.Is(";") || tok.Is("END") || tok.Is("ELSE") || IsIfExists(t, i))
                        break;
                    // SqlClient appends " SET FMTONLY OFF;" to the command text without a ';'.
                    if (tok.Is("SET") && i + 1 < t.Count && (t[i + 1].Is("FMTONLY") || t[i + 1].Is("NO_BROWSETABLE")))
                        break;
                }
                if (tok.Is("("))
                    depth++;
                else if (tok.Is(")"))
                    depth--;
                else if (tok.Is("CASE"))
                    caseDepth++;
                else if (tok.Is("END") && caseDepth > 0)
                    caseDepth--;
            }
            return MakeStatement(t.GetRange(begin, i - begin), first);
        }

        static List<Statement> ParseBranch(List<Token> t, ref int i)
        {
            if (i >= t.Count)
                throw new Exception("Incorrect syntax near the end of the batch.");
            if (t[i].Is("BEGIN"))
            {
                i++;
                List<Statement> block = ParseBlock(t, ref i, true);
                if (i >= t.Count)
                    throw new Exception("Incorrect syntax: BEGIN without END.");
                i++;
                return block;
            }
            return new List<Statement> { ParseStatement(t, ref i, false) };
        }

        // Index after the parenthesised group that opens at t[i].
        static int SkipParens(List<Token> t, int i)
        {
            int depth = 0;
            for (; i < t.Count; i++)
            {
                if (t[i].Is("("))
                    depth++;
                else if (t[i].Is(")") && --depth == 0)
                    return i + 1;
            }
            return i;
        }

        static Statement MakeStatement(List<Token> t, bool first)
        {
            if (t[0].Is("SET"))
            {
                // Every SET becomes a record of its second token and of whether its last token is
                // ON, and it never reaches PostgreSQL. So SET @v = 1 assigns nothing, unlike in
                // SQL Server, and SET ROWCOUNT 10 is kept as ROWCOUNT with On false.
                string option = t.Count > 1 ? t[1].Text.ToUpperInvariant() : "";
                return new SetStatement(option, t[t.Count - 1].Is("ON"));
            }
            t = Rewrite(t, first);
            SqlStatement statement = new SqlStatement(Render(t).Trim());
            UnionLiterals(t, statement);
            return statement;
        }

        static List<Token> Rewrite(List<Token> t, bool first)
        {
            t = ApplyTokenRules(t);
            SelectInto(t);
            TempNames(t);
            Top(t);
            SelectListAliases(t);
            Apply(t);
            t = ProcedureCall(t, first);
            RecursiveWith(t);
            UnionOrderBy(t);
            return t;
        }

        // SQL Server lets the ORDER BY of a UNION name a select-list column with its table alias
        // (ORDER BY PMR.INT_REV_NO); PostgreSQL takes the bare column name.
        static void UnionOrderBy(List<Token> t)
        {
            bool union = false;
            for (int k = 0, depth = 0; k < t.Count; k++)
            {
                if (t[k].Is("("))
                    depth++;
                else if (t[k].Is(")"))
                    depth--;
                else if (depth == 0 && t[k].Is("UNION"))
                    union = true;
                else if (depth == 0 && union && t[k].Is("ORDER"))
                {
                    for (int i = k + 1; i + 2 < t.Count && !t[i].Is(";"); i++)
                    {
                        if ((t[i].Kind == TokenKind.Word || t[i].Kind == TokenKind.Name) && t[i + 1].Is(".") && t[i + 2].Space == "")
                        {
                            t[i + 2].Space = t[i].Space;
                            t.RemoveRange(i, 2);
                        }
                    }
                    return;
                }
            }
        }

        // Rules that look at one token at a time.
        static List<Token> ApplyTokenRules(List<Token> t)
        {
            List<Token> result = new List<Token>();
            for (int i = 0; i < t.Count; i++)
            {
                Token tok = t[i];
                // N'..' -> '..'
                if (tok.Kind == TokenKind.Word && tok.Is("N") && i + 1 < t.Count && t[i + 1].Kind == TokenKind.String && t[i + 1].Space == "")
                {
                    result.Add(new Token(TokenKind.String, t[i + 1].Text, tok.Space));
                    i++;
                    continue;
                }
                // [name] -> name, or "name" when it is not a plain identifier
                if (tok.Kind == TokenKind.Name && tok.Text.StartsWith("["))
                {
                    string name = tok.Text.Substring(1, tok.Text.Length - 2).Replace("]]", "]");
                    string text = IsPlainIdentifier(name) ? name : "\"" + name.Replace("\"", "\"\"") + "\"";
                    result.Add(new Token(TokenKind.Name, text, tok.Space));
                    continue;
                }
                // DO as a table alias ("FROM DCN_OBJECTS DO", "DO.OBJECT_ID") -> "DO", a reserved word
                // in PostgreSQL; not the DO of "ON CONFLICT ... DO NOTHING/UPDATE"
                if (tok.Kind == TokenKind.Word && tok.Is("DO") && i > 0 && (t[i - 1].Kind == TokenKind.Word || t[i - 1].Kind == TokenKind.Name
                    || t[i - 1].Is(".") || (i + 1 < t.Count && t[i + 1].Is("."))) && !(i + 1 < t.Count && (t[i + 1].Is("NOTHING") || t[i + 1].Is("UPDATE"))))
                {
                    result.Add(new Token(TokenKind.Name, "\"DO\"", tok.Space));
                    continue;
                }
                result.Add(tok);
            }
            return result;
        }

        static bool IsPlainIdentifier(string name)
        {
            if (name.Length == 0 || !(char.IsLetter(name[0]) || name[0] == '_'))
                return false;
            foreach (char c in name)
            {
                if (!(char.IsLetterOrDigit(c) || c == '_'))
                    return false;
            }
            return true;
        }

        // SELECT ... INTO #temp FROM ... -> CREATE TEMP TABLE temp AS SELECT ... FROM ...
        static void SelectInto(List<Token> t)
        {
            if (!t[0].Is("SELECT"))
                return;
            int depth = 0;
            for (int i = 1; i < t.Count - 1; i++)
            {
                if (t[i].Is("("))
                    depth++;
                else if (t[i].Is(")"))
                    depth--;
                else if (depth == 0 && t[i].Is("FROM"))
                    return;
                else if (depth == 0 && t[i].Is("INTO"))
                {
                    Token name = t[i + 1];
                    t.RemoveRange(i, 2);
                    // Global ## temp tables also get CREATE TEMP TABLE, and TempNames then strips
                    // every '#'. A ##name table is therefore private to its session here, while
                    // SQL Server shares it across sessions.
                    string create = name.Text.StartsWith("#") ? "CREATE TEMP TABLE" : "CREATE TABLE";
                    List<Token> head = Words(create, t[0].Space);
                    head.Add(new Token(name.Kind, name.Text, " "));
                    head.AddRange(Words("AS", " "));
                    t[0].Space = " ";
                    t.InsertRange(0, head);
                    return;
                }
            }
        }

        // #temp -> temp (PostgreSQL temporary tables have ordinary names).
        static void TempNames(List<Token> t)
        {
            foreach (Token tok in t)
            {
                // Every '#' in a word is removed, not just a leading one. A name such as a#b,
                // which SQL Server allows, becomes ab.
                if (tok.Kind == TokenKind.Word)
                    tok.Text = tok.Text.Replace("#", "");
            }
        }

        // SELECT [DISTINCT] TOP n ... -> SELECT [DISTINCT] ... LIMIT n, at the end of that SELECT's
        // own level (the end of the statement, or before the ')' that closes its subquery).
        static void Top(List<Token> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (!t[i].Is("SELECT"))
                    continue;
                int j = i + 1;
                if (j < t.Count && (t[j].Is("DISTINCT") || t[j].Is("ALL")))
                    j++;
                if (j >= t.Count || !t[j].Is("TOP"))
                    continue;
                string count;
                int length;
                // Only TOP n and TOP (x) are read. A following PERCENT or WITH TIES stays in the
                // text instead of being applied as SQL Server does, so TOP 10 PERCENT becomes
                // LIMIT 10 with PERCENT left behind.
                if (j + 1 < t.Count && t[j + 1].Kind == TokenKind.Number)
                {
                    count = t[j + 1].Text;
                    length = 2;
                }
                else if (j + 3 < t.Count && t[j + 1].Is("(") && t[j + 3].Is(")"))
                {
                    count = t[j + 2].Text;
                    length = 4;
                }
                else
                    continue;
                string space = t[j].Space;
                t.RemoveRange(j, length);
                if (j < t.Count && t[j].Space == "")
                    t[j].Space = space;
                int depth = 0;
                int k = j;
                for (; k < t.Count; k++)
                {
                    if (t[k].Is("("))
                        depth++;
                    else if (t[k].Is(")") && depth-- == 0)
                        break;
                }
                t.InsertRange(k, Words("LIMIT " + count, " "));
            }
        }

        // Select-list item "alias = expr" -> "expr AS alias".
        static void SelectListAliases(List<Token> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (!t[i].Is("SELECT"))
                    continue;
                List<int[]> items = SelectItems(t, i);
                for (int n = items.Count - 1; n >= 0; n--)
                {
                    int itemStart = items[n][0], k = items[n][1];
                    if (k - itemStart >= 3 && (t[itemStart].Kind == TokenKind.Word || t[itemStart].Kind == TokenKind.Name) && t[itemStart + 1].Is("="))
                    {
                        Token alias = t[itemStart];
                        t[itemStart + 2].Space = alias.Space;
                        t.Insert(k, new Token(alias.Kind, alias.Text, " "));
                        t.Insert(k, new Token(TokenKind.Word, "AS", " "));
                        t.RemoveRange(itemStart, 2);
                    }
                }
            }
        }

        // The items of the select list of the SELECT at t[select], as [start, end) token ranges.
        static List<int[]> SelectItems(List<Token> t, int select)
        {
            List<int[]> items = new List<int[]>();
            int itemStart = select + 1;
            if (itemStart < t.Count && (t[itemStart].Is("DISTINCT") || t[itemStart].Is("ALL")))
                itemStart++;
            int depth = 0;
            for (int k = itemStart; ; k++)
            {
                bool end = k == t.Count || (depth == 0 && (t[k].Is(")") || t[k].Is(";") || IsAny(t[k], SelectListEnd)));
                if (end || (depth == 0 && t[k].Is(",")))
                {
                    items.Add(new[] { itemStart, k });
                    if (end)
                        return items;
                    itemStart = k + 1;
                }
                else if (t[k].Is("("))
                    depth++;
                else if (t[k].Is(")"))
                    depth--;
            }
        }

        // SQL Server converts a '' or NULL select item of one UNION branch to the type that column
        // has in the other branches ('' to 0, 1900-01-01 or false), and types a lone bare NULL item
        // int; PostgreSQL makes them text. A lone SELECT's NULL items become CAST(NULL AS int) here;
        // for a UNION the stand-in describes each branch alone and Typed converts the items.
        static void UnionLiterals(List<Token> t, SqlStatement statement)
        {
            if (!t[0].Is("SELECT"))
                return;
            List<int[]> branches = new List<int[]>();
            int start = 0, depth = 0, k = 0;
            for (; k < t.Count; k++)
            {
                if (t[k].Is("("))
                    depth++;
                else if (t[k].Is(")"))
                    depth--;
                else if (depth == 0 && t[k].Is("UNION"))
                {
                    branches.Add(new[] { start, k });
                    start = k + 1 < t.Count && t[k + 1].Is("ALL") ? k + 2 : k + 1;
                    if (start >= t.Count || !t[start].Is("SELECT"))
                        return;
                }
                else if (depth == 0 && (t[k].Is("ORDER") || t[k].Is("LIMIT") || t[k].Is("EXCEPT") || t[k].Is("INTERSECT")))
                    break;
            }
            branches.Add(new[] { start, k });

            // literals[b][c]: the token index of branch b's '' or NULL item c, else -1
            List<int[]> literals = branches.ConvertAll(b => SelectItems(t, b[0]).ConvertAll(item => IsLiteralItem(t, item) ? item[0] : -1).ToArray());
            Func<int, Type, string> converted = (index, type) =>
            {
                string name = PgType(type);
                string value = t[index].Is("NULL") ? "NULL" : type == typeof(bool) ? "false" : type == typeof(DateTime) || type == typeof(DateOnly) ? "'1900-01-01'" : "0";
                bool alias = index + 1 < t.Count && (t[index + 1].Kind == TokenKind.Word || t[index + 1].Kind == TokenKind.Name) && !IsAny(t[index + 1], SelectListEnd);
                return "CAST(" + value + " AS " + name + ")" + (alias ? "" : " AS \"?column?\"");
            };
            if (branches.Count == 1)
            {
                foreach (int index in literals[0])
                {
                    if (index >= 0 && t[index].Is("NULL"))
                        t[index] = new Token(TokenKind.Word, converted(index, typeof(int)), t[index].Space);
                }
                statement.Sql = Render(t).Trim();
                return;
            }
            bool mixed = false;
            for (int c = 0; c < literals[0].Length; c++)
            {
                mixed |= literals.Exists(b => c < b.Length && b[c] >= 0) && literals.Exists(b => c < b.Length && b[c] < 0);
                mixed |= literals.TrueForAll(b => c < b.Length && b[c] >= 0 && t[b[c]].Is("NULL"));
            }
            if (!mixed)
                return;
            statement.Branches = branches.ConvertAll(b => Render(t.GetRange(b[0], b[1] - b[0])).Trim());
            statement.Typed = types =>
            {
                string[] text = new string[t.Count];
                for (int b = 0; b < branches.Count; b++)
                {
                    if (types[b].Length != literals[b].Length || types[b].Length != literals[0].Length)
                        return statement.Sql;
                }
                for (int c = 0; c < literals[0].Length; c++)
                {
                    Type type = null;
                    bool allNull = true;
                    for (int b = 0; b < branches.Count; b++)
                    {
                        if (literals[b][c] < 0 && type == null && PgType(types[b][c]) != null)
                            type = types[b][c];
                        allNull &= literals[b][c] >= 0 && t[literals[b][c]].Is("NULL");
                    }
                    if (type == null && allNull)
                        type = typeof(int);
                    for (int b = 0; type != null && b < branches.Count; b++)
                    {
                        if (literals[b][c] >= 0)
                            text[literals[b][c]] = converted(literals[b][c], type);
                    }
                }
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < t.Count; i++)
                    sb.Append(t[i].Space).Append(text[i] ?? t[i].Text);
                return sb.ToString().Trim();
            };
        }

        // A select item that is only '' or NULL, with or without an alias.
        static bool IsLiteralItem(List<Token> t, int[] item)
        {
            int length = item[1] - item[0];
            if (length == 0)
                return false;
            Token first = t[item[0]];
            if (!(first.Kind == TokenKind.String && first.Text == "''") && !(first.Kind == TokenKind.Word && first.Is("NULL")))
                return false;
            return length == 1 || (length == 2 && (t[item[0] + 1].Kind == TokenKind.Word || t[item[0] + 1].Kind == TokenKind.Name))
                || (length == 3 && t[item[0] + 1].Is("AS"));
        }

        // The PostgreSQL type that a described non-text column has, or null.
        static string PgType(Type type)
        {
            if (type == typeof(short)) return "smallint";
            if (type == typeof(int)) return "int";
            if (type == typeof(long)) return "bigint";
            if (type == typeof(decimal)) return "numeric";
            if (type == typeof(float)) return "real";
            if (type == typeof(double)) return "float8";
            if (type == typeof(DateTime)) return "timestamp";
            if (type == typeof(DateOnly)) return "date";
            if (type == typeof(bool)) return "boolean";
            return null;
        }

        // OUTER APPLY x -> LEFT JOIN LATERAL x ON TRUE; CROSS APPLY -> CROSS JOIN LATERAL.
        static void Apply(List<Token> t)
        {
            for (int i = 0; i + 1 < t.Count; i++)
            {
                if (!t[i + 1].Is("APPLY"))
                    continue;
                if (t[i].Is("CROSS"))
                {
                    t.InsertRange(i + 1, Words("JOIN LATERAL", t[i + 1].Space));
                    t.RemoveAt(i + 3);
                }
                else if (t[i].Is("OUTER"))
                {
                    t.InsertRange(i, Words("LEFT JOIN LATERAL", t[i].Space));
                    t.RemoveRange(i + 3, 2);
                    int k = i + 3;
                    while (k < t.Count && !t[k].Is("("))
                        k++;
                    k = SkipParens(t, k);
                    if (k < t.Count && t[k].Is("AS"))
                        k++;
                    if (k < t.Count && (t[k].Kind == TokenKind.Word || t[k].Kind == TokenKind.Name))
                        k++;
                    t.InsertRange(k, Words("ON TRUE", " "));
                }
            }
        }

        // EXEC proc args, EXECUTE proc args, or a bare "proc args" first in a batch
        // -> SELECT * FROM proc(args)
        static List<Token> ProcedureCall(List<Token> t, bool first)
        {
            int start;
            if (t[0].Is("EXEC") || t[0].Is("EXECUTE"))
                start = 1;
            else if (first && t[0].Kind == TokenKind.Word && !IsAny(t[0], StatementWords) && (t.Count == 1 || !t[1].Is("(")))
                start = 0;
            else
                return t;
            int k = start + 1;
            while (k + 1 < t.Count && t[k].Is(".") && t[k].Space == "")
                k += 2;
            string name = Render(t.GetRange(start, k - start)).Trim();
            string args = Render(t.GetRange(k, t.Count - k)).Trim();
            List<Token> call = Words("SELECT * FROM " + name, t[0].Space);
            call.Add(new Token(TokenKind.Symbol, "(" + args + ")", ""));
            return call;
        }

        // WITH name(cols) AS (... name ...) -> WITH RECURSIVE ...
        static void RecursiveWith(List<Token> t)
        {
            if (!t[0].Is("WITH") || t.Count < 2 || t[1].Is("RECURSIVE"))
                return;
            int i = 1;
            while (i < t.Count)
            {
                string name = t[i].Text;
                i++;
                if (i < t.Count && t[i].Is("("))
                    i = SkipParens(t, i);
                if (i >= t.Count || !t[i].Is("AS"))
                    return;
                i++;
                int end = SkipParens(t, i);
                for (int k = i; k < end; k++)
                {
                    if (string.Equals(t[k].Text, name, StringComparison.OrdinalIgnoreCase))
                    {
                        t.Insert(1, new Token(TokenKind.Word, "RECURSIVE", " "));
                        return;
                    }
                }
                i = end;
                if (i >= t.Count || !t[i].Is(","))
                    return;
                i++;
            }
        }

        // Keyword tokens for text that a rule puts in.
        static List<Token> Words(string text, string space)
        {
            List<Token> words = new List<Token>();
            foreach (string word in text.Split(' '))
            {
                words.Add(new Token(TokenKind.Word, word, space));
                space = " ";
            }
            return words;
        }

        static bool IsAny(Token tok, string[] words)
        {
            foreach (string w in words)
            {
                if (tok.Is(w))
                    return true;
            }
            return false;
        }

        static string Render(List<Token> t)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < t.Count; i++)
            {
                // T-SQL takes a word right after a number ("GENO_KEY=20AND ..."); PostgreSQL wants a space.
                bool glued = t[i].Space == "" && i > 0 && t[i - 1].Kind == TokenKind.Number && t[i].Kind == TokenKind.Word;
                sb.Append(glued ? " " : t[i].Space).Append(t[i].Text);
            }
            return sb.ToString();
        }
    }
}
