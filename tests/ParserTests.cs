/*
 * Exercises Parser on its own and inside a script. It covers precedence and associativity, the
 * five functions, variables and samples that read 0 until set, numbers that read the same under
 * any culture, and malformed text rejected by the constructor with the text quoted in the message.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Threading;
using NUnit.Framework;

namespace Talnetec.Tests
{
	[TestFixture]
	public class ParserTests
	{
		[Test]
		public void ScriptFunctionFollowsTimerAndSyncSample()
		{
			EffectManager manager = Demo.LoadScript("tests/data/effects.xml");
			// x = s5 - v0 with s5 = 1 at the middle of the layer's life puts it right of centre.
			Core.Music.Samples[5] = 1.0;
			Demo.AssertColour(255, 0, 0, Demo.DrawAt(manager, 15, 600, 300));
			Demo.AssertColour(0, 0, 0, Demo.Pixel(400, 300));
		}

		[Test]
		public void PrecedenceParenthesesAndUnaryMinus()
		{
			Assert.AreEqual(7, new Parser("1 + 2 * 3").Calculate());
			Assert.AreEqual(-9, new Parser("(1 + 2) * -3").Calculate());
			Assert.AreEqual(1.5, new Parser("-(2 - 5) / 2").Calculate());
			// Sum folds from the left, (10 - 4) - 2 = 4; grouping from the right would give 8.
			Assert.AreEqual(4, new Parser("10 - 4 - 2").Calculate());
		}

		[Test]
		public void FunctionsAndVariables()
		{
			Parser parser = new Parser("sqrt(16) + abs(-2) + exp(0) + cos(0) + sin(v1) * v2");
			// Before any SetVar, v1 and v2 read 0, so sin(v1) * v2 adds nothing: 4 + 2 + 1 + 1 =
			// 8. With v1 = pi/2 and v2 = 3 that term becomes 3, giving 11.
			Assert.AreEqual(8, parser.Calculate());
			parser.SetVar(1, Math.PI / 2);
			parser.SetVar(2, 3);
			Assert.AreEqual(11, parser.Calculate(), 1e-9);
		}

		[Test]
		public void MissingSampleIsZero()
		{
			Parser parser = new Parser("s3 + 1");
			Assert.AreEqual(1, parser.Calculate());
			Hashtable samples = new Hashtable();
			// A sample under another key leaves s3 at 0.
			samples[0] = 2f;
			parser.SetSample(samples);
			Assert.AreEqual(1, parser.Calculate());
			// The parser keeps the table itself, so a value added after SetSample shows at the
			// next Calculate.
			samples[3] = 0.5;
			Assert.AreEqual(1.5, parser.Calculate());
		}

		[Test]
		public void NumbersIgnoreTheLocale()
		{
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			// German culture writes the decimal point as a comma; the parser reads with the
			// invariant culture, so "0.5" is still a half.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try {
				Assert.AreEqual(0.5, new Parser("0.5").Calculate());
			} finally {
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		[Test]
		public void MalformedTextThrows()
		{
			// Each case fails a different check: no operand at the end, a missing ')', text left
			// after the sum, a name that is neither a function nor v or s with digits, a function
			// without '(', v without an index, and a number TryParse rejects.
			foreach (string text in new string[] { "", "1 +", "2 * (3", "1 2", "foo(1)", "sin 1", "v", "1.2.3" }) {
				Exception e = Assert.Throws<Exception>(delegate { new Parser(text); }, text);
				StringAssert.Contains("\"" + text + "\"", e.Message);
			}
		}
	}
}
