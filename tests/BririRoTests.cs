/*
 * Drives the control against a fake scanner: each test writes a fresh folder of one-line device
 * fields and an optional raw finger file, points TCS3M_DEVICE at it, and then checks the string
 * the control returns. Fixed random seeds make the finger bytes repeatable, and Template folds
 * them into the 64-byte form the control is expected to hand back. All folders sit under one
 * random temp directory, which Dispose deletes. The variable is process-wide, so each test sets it
 * before calling the control.
 */
using System;
using System.IO;
using Xunit;

/// <summary>
/// Each test creates the control as the hosting page does and calls it. The scanner is the folder that
/// TCS3M_DEVICE names, laid out by the test as stubs/FingerPrintAPI_TCS3M.c reads it.
/// </summary>
public class BririRoTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new class instance for each test, so every test gets its own control and its
    /// own devices directory.
    /// </summary>
    private readonly BririRo.BririRo control = new BririRo.BririRo();
    private readonly string devices = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    public void Dispose()
    {
        if (Directory.Exists(devices)) Directory.Delete(devices, true);
    }

    /// <summary>
    /// Writes every field before setting TCS3M_DEVICE, so the control never sees a half-built
    /// folder; a null finger leaves out the finger file so that capture fails. Returns the folder
    /// so a test can delete fields afterwards.
    /// </summary>
    private string Device(byte[] finger, string version = "3.0")
    {
        string folder = Path.Combine(devices, Path.GetRandomFileName());
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "version"), version + "\n");
        File.WriteAllText(Path.Combine(folder, "make"), "Gartano\n");
        File.WriteAllText(Path.Combine(folder, "model"), "TCS3M\n");
        File.WriteAllText(Path.Combine(folder, "serial"), "SN-0042\n");
        File.WriteAllText(Path.Combine(folder, "nfiq"), "3\n");
        if (finger != null) File.WriteAllBytes(Path.Combine(folder, "finger"), finger);
        Environment.SetEnvironmentVariable("TCS3M_DEVICE", folder);
        return folder;
    }

    private static byte[] Finger(int seed)
    {
        byte[] finger = new byte[3000];
        new Random(seed).NextBytes(finger);
        return finger;
    }

    // What the scanner's template of a finger is, as the control hands it on (header dropped).
    private static string Template(byte[] finger)
    {
        byte[] template = new byte[64];
        // XOR-folds the bytes into 64 slots by index modulo 64; with 3000 bytes (64*46 + 56),
        // slots 0 to 55 each take 47 bytes and slots 56 to 63 take 46.
        for (int i = 0; i < finger.Length; i++) template[i % 64] ^= finger[i];
        return Convert.ToBase64String(template);
    }

    [Fact]
    public void GetVersion()
    {
        Assert.Equal("1002", control.getVersion());
    }

    [Fact]
    public void Initialize()
    {
        Device(null);
        Assert.Equal("1", control.initialize());
        // A folder reporting version 2.0 is refused just like a missing folder.
        Device(null, "2.0");
        Assert.Equal("0", control.initialize());
        Environment.SetEnvironmentVariable("TCS3M_DEVICE", "/nonexistent/scanner");
        Assert.Equal("0", control.initialize());
    }

    [Fact]
    public void DeviceGetters()
    {
        string folder = Device(null);
        Assert.Equal("Gartano", control.getDeviceMake());
        Assert.Equal("TCS3M", control.getDeviceModel());
        Assert.Equal("SN-0042", control.getDeviceSerialNumber());
        Assert.Equal("SN-0042", control.GetSerialNumber());
        // With the fields gone, the three getters answer "1", while GetSerialNumber returns a
        // message instead.
        foreach (string name in new[] { "make", "model", "serial" }) File.Delete(Path.Combine(folder, name));
        Assert.Equal("1", control.getDeviceMake());
        Assert.Equal("1", control.getDeviceModel());
        Assert.Equal("1", control.getDeviceSerialNumber());
        Assert.Equal("Error: Serial Number not available.", control.GetSerialNumber());
    }

    [Fact]
    public void Capture()
    {
        byte[] finger = Finger(1);
        Device(finger);
        Assert.Equal(Convert.ToBase64String(finger), control.capture());
        // Argument 1 makes the combined call return the same raw image as capture.
        Assert.Equal(Convert.ToBase64String(finger), control.getCatureImageOrTemplate(1));
        Environment.SetEnvironmentVariable("TCS3M_DEVICE", "/nonexistent/scanner");
        Assert.Equal("Error:Check Device Connection", control.capture());
    }

    [Fact]
    public void CaptureCustomAndGetTemplate()
    {
        byte[] finger = Finger(2);
        Device(finger);
        Assert.Equal(Template(finger), control.captureCustom());
        Assert.Equal(Template(finger), control.getTemplate());
        // Without a finger file, captureCustom gives an empty string, but getTemplate reports an
        // error code.
        Device(null);
        Assert.Equal("", control.captureCustom());
        Assert.Equal("Error:2", control.getTemplate());
    }

    [Fact]
    public void GetNFIQTemplate()
    {
        byte[] finger = Finger(3);
        Device(finger);
        // The NFIQ digit from the nfiq file is prepended to the template with no separator.
        Assert.Equal("3" + Template(finger), control.getNFIQTemplate());
    }

    [Fact]
    public void MatchFingerTemplate()
    {
        string a = Template(Finger(4)), b = Template(Finger(5));
        Assert.Equal("1", control.matchFingerTemplate(a, a));
        Assert.Equal("0", control.matchFingerTemplate(a, b));
    }

    [Fact]
    public void CaptureNFIQ()
    {
        byte[] finger = Finger(6);
        string a = Template(finger), b = Template(Finger(7));
        Device(finger);
        Assert.Equal("3" + a, control.captureNFIQ("#", "|"));
        Assert.Equal("3" + a, control.captureNFIQ(a, "|" + b));
        Assert.Equal("Error:-201", control.captureNFIQ(b, "|"));
        Assert.Equal("Error:-202", control.captureNFIQ("#", "|" + b + "|" + a));
        Assert.Equal("Error:-202", control.captureNFIQ(a, "|" + b + "|" + a));
        Assert.Equal("Error:-201", control.captureNFIQ(b, "|" + a));
    }

    [Fact]
    public void ZMatch()
    {
        Device(Finger(8));
        // No real matching is checked; the result is a fixed string with a score of 20000.
        Assert.Equal("initresult=0 , cResult=0 , Score=20000", control.z_Match());
    }
}
