using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Compiler
{
    /// <summary>
    /// Maps each match predicate to the token type it builds; GetToken tries the predicates in
    /// dictionary enumeration order and takes the first that accepts the text.
    /// </summary>
    class TokenFactory {
        Dictionary<Func<string, bool>, Type> RegisteredTokens;
        public TokenFactory() {
            RegisteredTokens = new Dictionary<Func<string, bool>, Type>();
            // The number pattern uses the current culture's decimal separator, so "1.5" only
            // tokenizes as a number where the separator is ".".
            string regex_sep = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            var reqexSeparator = Regex.Escape(regex_sep);
            // Grouping of constant order tokens
            RegisterToken<If>(x => Match(x, "if"));
            RegisterToken<While>(x => Match(x, "while"));
            RegisterToken<For>(x => Match(x, "for"));
            RegisterToken<FlowConrolEnd>(x => Match(x, "end"));
            RegisterToken<Else>(x => Match(x, "else"));
            RegisterToken<ElseIf>(x => Match(x, "elseif"));
            RegisterToken<LoopBreak>(x => Match(x, "break"));
            RegisterToken<LoopContinue>(x => Match(x, "continue"));
            RegisterToken<Switch>(x => Match(x, "switch"));
            RegisterToken<Case>(x => Match(x, "case"));
            RegisterToken<Default>(x => Match(x, "default"));
            RegisterToken<UserFunction>(x => Match(x, "function"));
            RegisterToken<Return>(x => Match(x, "return"));
            RegisterToken<UserFunctionCall>(x => x == "()");




            // Whitespace tokens are skipped by GetNextToken, which keeps reading until a
            // non-whitespace token or nothing is found.
            RegisterToken<WhiteSpace>(x => x == " " || x == "\t");
            RegisterToken<EndOfLine>(x => x == "\r\n" || x == "\r" || x == "\n");

            RegisterToken<AssignmentStart>(x => x == "=");
            RegisterToken<LeftComment>(x => x == "/*");
            RegisterToken<RightComment>(x => x == "*/");
            RegisterToken<Addition>(x => x == "+");
            RegisterToken<Subtraction>(x => x == "-");
            RegisterToken<Multiplication>(x => x == "*");
            RegisterToken<Division>(x => x == "/" || x == "\\");
            RegisterToken<Modulus>(x => x == "%");
            RegisterToken<AdditionOfOne>(x => x == "++");
            // The length check adds nothing beyond the equality; "&&" never matches here and is
            // left to the And predicate.
            RegisterToken<BitwiseAnd>(x => x == "&" && x.Length == 1);
            RegisterToken<BitwiseOr>(x => x == "|" && x.Length == 1);
            RegisterToken<BitwiseXor>(x => x == "^");
            RegisterToken<And>(x => x == "&&");
            RegisterToken<Or>(x => x == "||");
            RegisterToken<Pi>(x => Match(x, "pi", "π"));
            // A lone "e" becomes the constant, so it never reaches the Parameter predicate as long
            // as this one is tried first.
            RegisterToken<NaturalLogarithmBase>(x => x == "e");

            // Accepts decimal digits with an optional fractional part, for example "12" or "12.",
            // and hexadecimal such as "0x1F"; a leading sign is not part of the number.
            RegisterToken<Number>(x =>
            {
                var patterns = new []
                {
                    $@"^(\d+({reqexSeparator}\d*)?)$",  // 1.2345
                    @"^0[xX][0-9a-fA-F]+$",             // 0x1234AF00FF00AA55
                };

                return patterns.Any(p => Regex.Match(x, p).Success);
            });


            // Only the two characters "(-" match; the number and closing bracket that follow
            // become separate tokens.
            RegisterToken<NegativeNumber>(x => x == "(-");
            RegisterToken<LeftOperandForOrderdOperator>(x => x == "@");
            RegisterToken<LeftBracket>(x => x == "(");
            RegisterToken<RightBracket>(x => x == ")");
            RegisterToken<Sinus>(x => Match(x, "sin"));
            RegisterToken<Cosinus>(x => Match(x, "cos"));
            RegisterToken<Tangent>(x => Match(x, "tan"));
            RegisterToken<ABS>(x => Match(x, "abs"));
            RegisterToken<Sqrt>(x => Match(x, "sqrt"));
            RegisterToken<ArcTangent>(x => Match(x, "atan"));
            RegisterToken<ArcTangent2>(x => Match(x, "atan2"));
            RegisterToken<ArcSinus>(x => Match(x, "asin"));
            RegisterToken<ArcCosinus>(x => Match(x, "acos"));
            RegisterToken<Exp>(x => Match(x, "exp"));
            RegisterToken<Logarithm>(x => Match(x, "log"));
            RegisterToken<Logarithm10>(x => Match(x, "log10"));
            RegisterToken<Power>(x => x == "power");
            RegisterToken<NotEquals>(x => x == "!=");
            RegisterToken<BitwiseNot>(x => x == "~");
            RegisterToken<Not>(x => x == "!");




            // Also accepts pure keywords and digit-bounded words like "a1", so it overlaps with
            // the keyword predicates and the result depends on which predicate is tried first.
            RegisterToken<Parameter>(x => IsParameter(x));
            RegisterToken<Comma>(x => x == ",");
            RegisterToken<SemiColon>(x => x == ";");
            RegisterToken<Colon>(x => x == ":");
            RegisterToken<Equals>(x => x == "==");
            RegisterToken<Larger>(x => x == ">");
            RegisterToken<Smaller>(x => x == "<");
            RegisterToken<LargerEquals>(x => x == ">=");
            RegisterToken<SmallerEquals>(x => x == "<=");
        }

        private bool IsNegativeNumber(string cand)
        {
            if (cand == null || cand=="") return false;
            if (cand.Contains("(-") && cand.Contains(")")) return true;
            return false;

        }
        /// <summary>
        /// True when the text contains at least one ASCII letter and both its first and last
        /// characters are a letter, digit, '_', '[' or ']'; the middle is not checked, so "a+b"
        /// passes.
        /// </summary>
        private bool IsParameter(string cand)
        {
            if (cand == null || cand == "") return false;

            bool haveChars=IsCandHaveChars(cand);
            bool isFrontGood = false;
            char candChar;
            candChar = cand[0];
            if (haveChars)
            {
                if ((candChar >= 'a') && (candChar <= 'z'))
                    isFrontGood = true;
                else if ((candChar >= 'A') && (candChar <= 'Z'))
                    isFrontGood = true;
                else if (candChar == '[')
                    isFrontGood = true;
                else if (candChar == ']')
                    isFrontGood = true;
                else if (candChar == '_')
                    isFrontGood = true;
                else if ((candChar >= '0') && (candChar <= '9'))
                    isFrontGood = true;
            }
            bool isBackGood = false;
            candChar = cand[cand.Length-1];
            if (haveChars)
            {
                if ((candChar >= 'a') && (candChar <= 'z'))
                    isBackGood = true;
                else if ((candChar >= 'A') && (candChar <= 'Z'))
                    isBackGood = true;
                else if (candChar == '[')
                    isBackGood = true;
                else if (candChar == ']')
                    isBackGood = true;
                else if (candChar == '_')
                    isBackGood = true;
                else if ((candChar >= '0') && (candChar <= '9'))
                    isBackGood = true;
            }
            if (isFrontGood && isBackGood) return true;
            return false;

        }

        private bool IsCandHaveChars(string cand)
        {
            foreach (char candChar 
                in cand)
            {
                if ((candChar >= 'a')&&(candChar<='z')) return true;
                else if ((candChar >= 'A') && (candChar <= 'Z')) return true;
            }
            return false;

        }


        /// <summary>
        /// Returns null when no predicate accepts the text; the token type must have a constructor
        /// taking a single string.
        /// </summary>
        public Token GetToken(string exact) {
            Token token = null;
            foreach (var item in RegisteredTokens)
	        {
	            if (item.Key(exact))
                {
                    // Only the first accepting predicate counts, so overlapping predicates depend
                    // on registration order.
                    token = (Token)Activator.CreateInstance(item.Value, exact);
                    break;
                }
	        }
            return token;
        }

        private bool Match(string cand, params string[] names) 
        {
            foreach (string item in names)
            {
                if (item.Equals(cand,StringComparison.InvariantCultureIgnoreCase)) return true;
            }
            return false;
        }

        /// <summary>
        /// Predicates are keyed by delegate instance, so the duplicate check only catches the same
        /// delegate object, not an equal lambda.
        /// </summary>
        void RegisterToken<T>(Func<string, bool> match) where T : Token {
            if (RegisteredTokens.ContainsKey(match)) {
                throw new NotSupportedException("Token for predicate already added");
            }
            RegisteredTokens[match] = typeof(T);
        }

        /// <summary>
        /// Returns the longest prefix at position that forms a token, advancing position past it;
        /// returns null at end of input or when no prefix matches.
        /// </summary>
        public Token GetNextToken(ref int position, string input) {
            Token longestMatch = new WhiteSpace("");
            // Loops so that whitespace is consumed and the caller only ever receives a significant
            // token.
            while (longestMatch is WhiteSpace) {
                longestMatch = null;

                string rest = input.Substring(position);
                int currPosition = 0;
                int numOfChars = 0;
                // Skip compiler directive lines and comment lines
                while (IsCompilerDirectiveLine(rest) || IsCommentLine(rest)) {
                    // Find next line
                    int firstLineFeed = rest.IndexOf("\r\n");
                    if (firstLineFeed < 0) {
                        firstLineFeed = rest.Length;
                    }
                    else {
                        firstLineFeed += "\r\n".Length;
                    }
                    position += firstLineFeed;
                    rest = input.Substring(position);
                }


                // Find the maximal munch
                while (currPosition++ < rest.Length) {
                    string exact = rest.Substring(0, currPosition);
                    Token token = GetToken(exact);
                    if (token == null) {
                        // We did not find any token, so we abort and deliver the last token if it exists
                        break;
                    }
                    else {
                        // We found a token and test wheter we can munch further to get a longer one
                        longestMatch = token;
                        numOfChars = currPosition;
                        continue;
                    }
                }
                if (longestMatch != null) {
                    if (longestMatch is LeftComment) {
                        int endPosition=input.IndexOf("*/", position);
                        position = endPosition;
                    } else {
                        position += numOfChars;
                    }
                }
                else {
                    // Hmm, nothing found yet
                    break;
                }
            }
            return longestMatch;
        }


        private bool IsCompilerDirectiveLine(string rest)
        {
            // Leading line breaks are trimmed too, so a directive on a later line after blank
            // lines is detected from here.
            rest=rest.TrimStart(new char[] {' ','\t','\r','\n' });
            if (rest == "") return false;
            if (rest[0] == '#') return true;
            return false;
        }

        /// <summary>
        /// True when the text, after leading spaces and tabs, starts with "//".
        /// </summary>
        private bool IsCommentLine(string rest)
        {
            rest = rest.TrimStart(new char[] { ' ', '\t' });
            if (rest == "") return false;
            if (rest.Length < 2) return false;
            if (rest.IndexOf("//") == 0) return true;
            return false;
        }
    }
}
