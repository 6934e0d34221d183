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
		[InlineData("1.2.3")]
		[InlineData("1.2.3.4.5")]
		[InlineData("1.2.x.4")]
		[InlineData("1.2.-3.4")]
		[InlineData("")]
		public void LoadRefusesAnythingButFourNumbersAndKeepsTheValue(string text)
		{
			VersionData v = V("1.0.2.3");
			Assert.False(v.Load(text));
			Assert.Equal("1.0.2.3", v.ToString());
		}

		[Fact]
		public void ComparesPartByPart()
		{
			Assert.True(V("1.0.10.0").Great(V("1.0.9.9")));
			Assert.False(V("1.0.9.9").Great(V("1.0.9.9")));
			Assert.Equal(-1, V("1.0.1.0").CompareTo(V("1.1.0.0")));
			Assert.Equal(0, V("2.1.3.4").CompareTo(V("2.1.3.4")));
			Assert.True(V("2.1.3.4").Equal(V("2.1.3.4")));
			Assert.True(V("2.1.3.4").BinaryEqual(V("2.1.0.0")));
			Assert.False(V("2.1.3.4").BinaryEqual(V("2.2.3.4")));
		}

		[Fact]
		public void NormalizesToMajorAndBinaryVersions()
		{
			VersionData v = V("1.2.3.4");
			Assert.False(v.IsMajorVersion());
			v.NormalizeToMajorVersion();
			Assert.Equal("1.2.3.0", v.ToString());
			Assert.True(v.IsMajorVersion());
			v.NormalizeToBinaryVersion();
			Assert.Equal("1.2.0.0", v.ToString());
		}
	}
}
