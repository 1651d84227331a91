using TELTATRO.CoreKit;
using Xunit;
public class SmokeTests { [Fact] public void UrlName() { Assert.Equal("b.htm", new Url("a/b.htm").Name); } }
