using System.Windows.Forms;
using TELTATRO.CoreKit;
using Xunit;
public class SmokeTests {
  [Fact] public void Msg() { string seen = null; Modal.Answer(f => { seen = f.GetType().Name; Modal.Click("No")(f); }); UA.Format("Hello {0}", 1); Assert.False(UA.ConfirmYesNo()); Assert.NotNull(seen); }
}
