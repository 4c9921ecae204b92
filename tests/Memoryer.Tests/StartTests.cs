/// <summary>
/// Starting with an address where no server answers must end on the network error with code 1010A.
/// </summary>
public class StartTests
{
    [Fact]
    public void StartWithNoServerShowsTheNetworkError()
    {
        var output = new Client(webServer: "http://127.0.0.1:1/api/word/").End("wait 1\nshow");
        Assert.Contains("Message \"网络连接失败(id:1010A)，请检查网络再重新尝试\"", Client.LastShow(output));
    }
}
