/*
 * Checks that VersionData.Load accepts only four non-negative dotted numbers and keeps the old
 * value on refusal. Also checks CompareTo and BinaryEqual, and checks I18NVersionData storing a
 * pack version. V loads the text and asserts that loading succeeded.
 */
using Xunit;

namespace Game.Tests
{
	public class VersionDataTests
	{
		static VersionData V(string text)
		{
			VersionData v = new VersionData();
			Assert.True(v.Load(text));
			return v;
		}

		[Theory]
		[InlineData("1.2.3.4.5")]
		[InlineData("1.2.x.4")]
		[InlineData("1.2.-3.4")]
		public void LoadRefusesAnythingButFourNumbersAndKeepsTheValue(string text)
		{
			VersionData v = V("1.0.2.3");
			Assert.False(v.Load(text));
			Assert.Equal("1.0.2.3", v.ToString());
		}

		[Fact]
		public void ComparesPartByPartAndBinariesByTheFirstTwo()
		{
			// The second part decides this comparison: 0 < 1 gives -1, and the later parts are not
			// reached.
			Assert.Equal(-1, V("1.0.1.0").CompareTo(V("1.1.0.0")));
			Assert.True(V("2.1.3.4").BinaryEqual(V("2.1.0.0")));
			Assert.False(V("2.1.3.4").BinaryEqual(V("2.2.3.4")));
		}

		[Fact]
		public void APackVersionNotYetInTheTableIsStoredThereAndTheBinaryVersionStays()
		{
			GameHost.Start();
			string binary = GlobeVar.binaryVersion.ToString();
			I18NVersionData data = new I18NVersionData();
			data.SetCurrentLangVersionByPackName("WordImage", V("1.0.3.0"));
			Assert.Equal(binary, GlobeVar.binaryVersion.ToString());
			// Stored as "WordImage" and found as "wordimage", so the pack name is matched whatever
			// its letter case.
			Assert.Equal("1.0.3.0", data.GetVersionDataByPackNameAndLanguage("wordimage", I18NHelper.GetCurrentLanguageCode()).ToString());
		}
	}
}
