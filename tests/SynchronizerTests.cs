/*
 * Loads sync event files into a Synchronizer that writes into the given Hashtable. It checks
 * channel 1's sample at set times, and that a channel past the table stops loading.
 */
using System;
using System.Collections;
using NUnit.Framework;

namespace Talnetec.Tests
{
	[TestFixture]
	public class SynchronizerTests
	{
		[Test]
		public void SampleIsTheTimeSinceTheLastEventAtOrBefore()
		{
			// Events at 1, 3 and 6.
			Hashtable samples = new Hashtable();
			Synchronizer synchronizer = new Synchronizer(samples);
			synchronizer.Load("tests/data/sync.xml");
			double[] times = { 0.5, 1, 2, 3, 4, 7 };
			// Before the first event at 1 the sample is negative, 0.5 - 1 = -0.5. At 4 the last
			// event at or before is 3, giving 1; at 7 it is 6, also giving 1.
			double[] expected = { -0.5, 0, 1, 0, 1, 1 };
			for (int i = 0; i < times.Length; i++) {
				synchronizer.SetTime(times[i]);
				Assert.AreEqual(expected[i], (double)samples[1], 1e-9, "at " + times[i]);
			}
		}

		[Test]
		public void ChannelPastTheTableStopsLoading()
		{
			Synchronizer synchronizer = new Synchronizer(new Hashtable());
			// Loading channel 255 must fail with the channel limit in the message.
			System.Exception e = Assert.Throws<System.Exception>(delegate { synchronizer.Load("tests/data/sync-255.xml"); });
			StringAssert.Contains("max # of channels is 255", e.Message);
		}
	}
}
