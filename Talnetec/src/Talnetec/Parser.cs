using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Talnetec
{
	/// <summary>
	/// Expression of a function parameter, parsed once and calculated as often as needed:
	/// decimal numbers, + - * / with unary minus and parentheses, variables v0, v1, ..., samples
	/// s0, s1, ... of the sample table, and sin cos abs sqrt exp.
	/// </summary>
	public class Parser
	{
		static Dictionary<string, Func<double, double>> functions = new Dictionary<string, Func<double, double>>() {
			{"sin", Math.Sin}, {"cos", Math.Cos}, {"abs", Math.Abs}, {"sqrt", Math.Sqrt}, {"exp", Math.Exp}
		};

		string text;
		int pos;
		Func<double> expression;
		Dictionary<int, double> variables = new Dictionary<int, double>();
		Hashtable samples;

		public Parser(string text)
		{
			this.text = text;
			expression = Sum();
			if (Peek() != '\0') {
				Fail();
			}
		}

		public void SetVar(int index, double value)
		{
			variables[index] = value;
		}

		public void SetSample(Hashtable samples)
		{
			this.samples = samples;
		}

		public double Calculate()
		{
			return expression();
		}

		void Fail()
		{
			throw new Exception("invalid expression : \"" + text + "\"");
		}

		/// <summary>
		/// Skips white space and gives the next character, or '\0' at the end of the text.
		/// </summary>
		char Peek()
		{
			while (pos < text.Length && char.IsWhiteSpace(text[pos])) {
				pos++;
			}
			return pos < text.Length ? text[pos] : '\0';
		}

		Func<double> Sum()
		{
			Func<double> left = Product();
			for (char op = Peek(); op == '+' || op == '-'; op = Peek()) {
				pos++;
				Func<double> a = left, b = Product();
				left = op == '+' ? (Func<double>)(() => a() + b()) : () => a() - b();
			}
			return left;
		}

		Func<double> Product()
		{
			Func<double> left = Unary();
			for (char op = Peek(); op == '*' || op == '/'; op = Peek()) {
				pos++;
				Func<double> a = left, b = Unary();
				left = op == '*' ? (Func<double>)(() => a() * b()) : () => a() / b();
			}
			return left;
		}

		Func<double> Unary()
		{
			char c = Peek();
			if (c == '-') {
				pos++;
				Func<double> a = Unary();
				return () => -a();
			}
			if (c == '(') {
				pos++;
				return Bracketed();
			}
			int start = pos;
			if (char.IsDigit(c) || c == '.') {
				while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.')) {
					pos++;
				}
				double value;
				if (!double.TryParse(text.Substring(start, pos - start), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out value)) {
					Fail();
				}
				return () => value;
			}
			while (pos < text.Length && char.IsLetter(text[pos])) {
				pos++;
			}
			string name = text.Substring(start, pos - start);
			if (functions.ContainsKey(name)) {
				Func<double, double> function = functions[name];
				if (Peek() != '(') {
					Fail();
				}
				pos++;
				Func<double> argument = Bracketed();
				return () => function(argument());
			}
			int digits = pos;
			while (pos < text.Length && char.IsDigit(text[pos])) {
				pos++;
			}
			if (digits == pos || (name != "v" && name != "s")) {
				Fail();
			}
			int index = int.Parse(text.Substring(digits, pos - digits), CultureInfo.InvariantCulture);
			if (name == "v") {
				return () => variables.ContainsKey(index) ? variables[index] : 0;
			}
			return () => samples != null && samples.ContainsKey(index) ? Convert.ToDouble(samples[index]) : 0;
		}

		/// <summary>
		/// The rest of a parenthesised expression, after its opening bracket.
		/// </summary>
		Func<double> Bracketed()
		{
			Func<double> inner = Sum();
			if (Peek() != ')') {
				Fail();
			}
			pos++;
			return inner;
		}
	}
}
