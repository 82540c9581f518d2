// Jobs of the view itself: Install, licence, start page, Uninstall.
using System.IO;
using DRAVEVIO.Robotics.IntegratedVision;
using DRAVEVIO.Robotics.Tps.Taf;
using Xunit;

namespace IntegratedVision.Tests
{
    public class ViewTests : Sandbox
    {
        [Fact]
        public void InstallCreatesTheIvFolderAndAcceptsAnExistingOne()
        {
            using (var view = new TpsViewIntegratedVision())
            {
                Assert.True(((ITpsViewSetup)view).Install(null, "IntegratedVisionInstaller"));
                Assert.True(Directory.Exists(Path.Combine(Home, "IV")));
                Assert.True(((ITpsViewSetup)view).Install(null, "IntegratedVisionInstaller"));
                Assert.Null(Get<TpsForm_Eula>(view, "_eulaForm"));
                Assert.Null(Get<TpsForm_Operator>(view, "_operatorForm"));
                ((ITpsViewSetup)view).Uninstall();
            }
        }
    }
}
