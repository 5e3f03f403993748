using RenneVel.GeneralLedger.Account;
namespace RenneVel.GeneralLedger.Tests;
public class SmokeTests : GeneralLedgerTestBase
{
    [Fact]
    public async Task Smoke()
    {
        var root = await CreateAccountAsync("1");
        var child = await CreateAccountAsync("11", root);
        Assert.Equal(1, child.Depth);
        var got = await Get<AccountManager>().GetAsync(Guid.NewGuid());
        Assert.Equal("Account not found", got.Errors[0].Message);
    }
}
