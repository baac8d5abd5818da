using System;
using System.IO;
using Xunit;

/// <summary>
/// Each test creates the control as the hosting page does and calls it.
/// </summary>
public class BririRoTests
{
    private readonly BririRo.BririRo control = new BririRo.BririRo();

    [Fact]
    public void GetVersion()
    {
        Assert.Equal("1002", control.getVersion());
    }
}
