using System.Windows.Forms;
using AxTsaActiveXver4Lib;
using Xunit;

public class WrapperTests
{
    [Fact]
    public void CallWithoutControlThrows()
    {
        var ax = new AxTsaActiveXver4();
        Assert.Throws<AxHost.InvalidActiveXStateException>(() => ax.GetMD5ByStr("abc"));
    }
}
