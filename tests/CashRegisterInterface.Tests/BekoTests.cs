using System.Net;
using System.Threading;
using CashRegisterInterface.Entities.Parameters;
using CashRegisterInterface.Providers.Beko;
using Xunit;

public class BekoTests
{
    private readonly Beko beko = new Beko();

    [Fact]
    public void HeaderIsRefusedWhileNoDeviceIsConnected()
    {
        // Connected first, so that waiting for the flag to drop waits for this very callback.
        beko.deviceStateCallback(true, "PN1");
        Assert.True(SpinWait.SpinUntil(() => Beko.isDeviceConnected, 5000));
        beko.deviceStateCallback(false, "PN1");
        Assert.True(SpinWait.SpinUntil(() => !Beko.isDeviceConnected, 5000));
        // Header is asked only after the flag has dropped, so the refusal comes from the
        // disconnected state and not from a race with the callback.
        var refused = beko.Header(new header { order_id = "B1" });
        Assert.Equal(HttpStatusCode.BadRequest, refused.status);
        Assert.Equal("Yazarkasa Pos cihazı üzerinden kasiyer girişi yapınız", refused.valid[0].value);
    }
}
