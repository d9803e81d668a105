using System;
using System.Collections.Generic;
using System.Globalization;

namespace brabevex.I2cApi.DotNet
{
    /// <summary>
    /// Raised by MathExpression if a formula cannot be parsed.
    /// </summary>
    public class ExceptionMathExpression : Exception
    {
        public ExceptionMathExpression(string msg)
            : base(msg)
        { }
    }

    /// <summary>
    /// Parses the formulas of IRD integer types, e.g. "x / 2 - 40": numbers, the variables named in
    /// VariableNames, + - * / ^, unary minus and parentheses.
    /// </summary>
    public sealed class MathExpression
    {
        /// <summary>
        /// One node of a parsed formula.
        /// </summary>
        public interface INode
        {
            /// <summary>
            /// Calculate the result with the given values of the variables.
            /// </summary>
            double Calculate(Dictionary<string, double> variables);

            /// <summary>
            /// The formula as a C# expression of type double.
            /// </summary>
            string ToCSharpCode();
        }

        /// <summary>
        /// A number.
        /// </summary>
        sealed class NumberNode : INode
        {
            public readonly double m_value;

            public NumberNode(double value)
            {
                m_value = value;
            }

            public double Calculate(Dictionary<string, double> variables)
            {
                return m_value;
            }

            public string ToCSharpCode()
            {
                string code = m_value.ToString("R", CultureInfo.InvariantCulture);
                return code.IndexOfAny(new char[] { '.', 'E' }) < 0 ? code + ".0" : code;
            }
        }

        /// <summary>
        /// A variable.
        /// </summary>
        sealed class VariableNode : INode
        {
            public readonly string m_name;

            public VariableNode(string name)
            {
                m_name = name;
            }

            public double Calculate(Dictionary<string, double> variables)
            {
                return variables[m_name];
            }

            public string ToCSharpCode()
            {
                return m_name;
            }
        }

        /// <summary>
        /// Unary minus.
        /// </summary>
        sealed class NegateNode : INode
        {
            public readonly INode m_operand;

            public NegateNode(INode operand)
            {
                m_operand = operand;
            }

            public double Calculate(Dictionary<string, double> variables)
            {
                return -m_operand.Calculate(variables);
            }

            public string ToCSharpCode()
            {
                return "(-" + m_operand.ToCSharpCode() + ")";
            }
        }

        /// <summary>
        /// A binary operation: '+', '-', '*', '/' or '^'.
        /// </summary>
        sealed class BinaryNode : INode
        {
            public readonly char m_op;
            public readonly INode m_left;
            public readonly INode m_right;

            public BinaryNode(char op, INode left, INode right)
            {
                m_op = op;
                m_left = left;
                m_right = right;
            }

            public double Calculate(Dictionary<string, double> variables)
            {
                double left = m_left.Calculate(variables);
                double right = m_right.Calculate(variables);

                switch (m_op)
                {
                    case '+':
                        return left + right;
                    case '-':
                        return left - right;
                    case '*':
                        return left * right;
                    case '/':
                        return left / right;
                    default:
                        return Math.Pow(left, right);
                }
            }

            public string ToCSharpCode()
            {
                if (m_op == '^')
                {
                    return string.Format("System.Math.Pow({0}, {1})", m_left.ToCSharpCode(), m_right.ToCSharpCode());
                }
                return string.Format("({0} {1} {2})", m_left.ToCSharpCode(), m_op, m_right.ToCSharpCode());
            }
        }

        /// <summary>
        /// The culture which gives the decimal separator of numbers in formulas.
        /// </summary>
        CultureInfo m_culture = CultureInfo.InvariantCulture;

        /// <summary>
        /// The names of the variables a formula may use.
        /// </summary>
        string[] m_variable_names = new string[0];

        /// <summary>
        /// The formula being parsed and the position in it.
        /// </summary>
        string m_text;
        int m_pos;

        public CultureInfo CultureInfo
        {
            get { return m_culture; }
            set { m_culture = value; }
        }

        public string[] VariableNames
        {
            get { return m_variable_names; }
            set { m_variable_names = value; }
        }

        /// <summary>
        /// Parse a formula.
        /// </summary>
        /// <param name="formula">The formula, e.g. "x * 0.5 + 3".</param>
        /// <returns>The root node of the formula.</returns>
        /// <exception cref="ExceptionMathExpression">If the formula is not valid.</exception>
        public INode Parse(string formula)
        {
            INode node;

            m_text = formula;
            m_pos = 0;
            node = ParseSum();
            SkipSpaces();
            if (m_pos < m_text.Length)
            {
                throw CreateSyntaxException("unexpected character");
            }
            return node;
        }

        /// <summary>
        /// Solve the equation "result = node" for the variable var_name, which must occur once in node.
        /// </summary>
        /// <param name="node">The formula, e.g. "x * 2 + 1".</param>
        /// <param name="var_name">The variable to solve for, e.g. "x".</param>
        /// <param name="result_name">The name of the result in the returned formula, e.g. "value".</param>
        /// <returns>The formula of var_name, e.g. "(value - 1) / 2", or null if it cannot be solved.</returns>
        public INode Solve(INode node, string var_name, string result_name)
        {
            INode result = new VariableNode(result_name);

            if (CountVariable(node, var_name) != 1)
            {
                return null;
            }
            while ((node is VariableNode) == false)
            {
                NegateNode negate = node as NegateNode;
                BinaryNode binary = node as BinaryNode;

                if (negate != null)
                {
                    result = new NegateNode(result);
                    node = negate.m_operand;
                }
                else if (CountVariable(binary.m_left, var_name) == 1)
                {
                    /* f(x) op r = result */
                    switch (binary.m_op)
                    {
                        case '+':
                            result = new BinaryNode('-', result, binary.m_right);
                            break;
                        case '-':
                            result = new BinaryNode('+', result, binary.m_right);
                            break;
                        case '*':
                            result = new BinaryNode('/', result, binary.m_right);
                            break;
                        case '/':
                            result = new BinaryNode('*', result, binary.m_right);
                            break;
                        default:
                            result = new BinaryNode('^', result, new BinaryNode('/', new NumberNode(1.0), binary.m_right));
                            break;
                    }
                    node = binary.m_left;
                }
                else
                {
                    /* l op f(x) = result */
                    switch (binary.m_op)
                    {
                        case '+':
                            result = new BinaryNode('-', result, binary.m_left);
                            break;
                        case '-':
                            result = new BinaryNode('-', binary.m_left, result);
                            break;
                        case '*':
                            result = new BinaryNode('/', result, binary.m_left);
                            break;
                        case '/':
                            result = new BinaryNode('/', binary.m_left, result);
                            break;
                        default:
                            /* The variable in an exponent cannot be solved with these operators. */
                            return null;
                    }
                    node = binary.m_right;
                }
            }
            return result;
        }

        /// <summary>
        /// Count how often a variable occurs in a formula.
        /// </summary>
        static int CountVariable(INode node, string var_name)
        {
            VariableNode variable = node as VariableNode;
            NegateNode negate = node as NegateNode;
            BinaryNode binary = node as BinaryNode;

            if (variable != null)
            {
                return variable.m_name == var_name ? 1 : 0;
            }
            if (negate != null)
            {
                return CountVariable(negate.m_operand, var_name);
            }
            if (binary != null)
            {
                return CountVariable(binary.m_left, var_name) + CountVariable(binary.m_right, var_name);
            }
            return 0;
        }

        ExceptionMathExpression CreateSyntaxException(string msg)
        {
            return new ExceptionMathExpression(string.Format("The formula \"{0}\" has a syntax error at position {1}: {2}.", m_text, m_pos + 1, msg));
        }

        void SkipSpaces()
        {
            while (m_pos < m_text.Length && char.IsWhiteSpace(m_text[m_pos]))
            {
                m_pos++;
            }
        }

        /// <summary>
        /// Return the next character if it is one of ops (and step over it), else '\0'.
        /// </summary>
        char NextOperator(string ops)
        {
            SkipSpaces();
            if (m_pos < m_text.Length && ops.IndexOf(m_text[m_pos]) >= 0)
            {
                return m_text[m_pos++];
            }
            return '\0';
        }

        INode ParseSum()
        {
            INode node = ParseProduct();
            char op;

            while ((op = NextOperator("+-")) != '\0')
            {
                node = new BinaryNode(op, node, ParseProduct());
            }
            return node;
        }

        INode ParseProduct()
        {
            INode node = ParseUnary();
            char op;

            while ((op = NextOperator("*/")) != '\0')
            {
                node = new BinaryNode(op, node, ParseUnary());
            }
            return node;
        }

        INode ParseUnary()
        {
            if (NextOperator("-") != '\0')
            {
                return new NegateNode(ParseUnary());
            }
            if (NextOperator("+") != '\0')
            {
                return ParseUnary();
            }
            return ParsePower();
        }

        INode ParsePower()
        {
            INode node = ParseOperand();

            /* '^' binds to the right: 2^3^2 is 2^(3^2). */
            if (NextOperator("^") != '\0')
            {
                node = new BinaryNode('^', node, ParseUnary());
            }
            return node;
        }

        INode ParseOperand()
        {
            int start;
            string decimal_separator = m_culture.NumberFormat.NumberDecimalSeparator;

            SkipSpaces();
            if (m_pos >= m_text.Length)
            {
                throw CreateSyntaxException("unexpected end");
            }
            if (m_text[m_pos] == '(')
            {
                m_pos++;
                INode node = ParseSum();
                if (NextOperator(")") == '\0')
                {
                    throw CreateSyntaxException("missing \")\"");
                }
                return node;
            }

            start = m_pos;
            if (char.IsDigit(m_text[m_pos]) || string.CompareOrdinal(m_text, m_pos, decimal_separator, 0, decimal_separator.Length) == 0)
            {
                while (m_pos < m_text.Length && (char.IsDigit(m_text[m_pos]) || decimal_separator.IndexOf(m_text[m_pos]) >= 0))
                {
                    m_pos++;
                }
                double value;
                if (double.TryParse(m_text.Substring(start, m_pos - start), NumberStyles.AllowDecimalPoint, m_culture, out value) == false)
                {
                    m_pos = start;
                    throw CreateSyntaxException("invalid number");
                }
                return new NumberNode(value);
            }

            while (m_pos < m_text.Length && (char.IsLetterOrDigit(m_text[m_pos]) || m_text[m_pos] == '_'))
            {
                m_pos++;
            }
            string name = m_text.Substring(start, m_pos - start);
            if (Array.IndexOf(m_variable_names, name) < 0)
            {
                m_pos = start;
                throw CreateSyntaxException(name.Length == 0 ? "operand expected" : string.Format("unknown variable \"{0}\"", name));
            }
            return new VariableNode(name);
        }
    }
}
