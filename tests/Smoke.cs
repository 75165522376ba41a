using Xunit;
public class Smoke {
  [Fact] public void Home() {
    using var s = new ServerStandIn();
    string o = Start.Run(Paths.NewData(), s, "wait 3\nlook\nquit\n");
    System.IO.File.WriteAllText("/tmp/smoke.txt", o);
    Assert.Contains("Home", o);
  }
}
