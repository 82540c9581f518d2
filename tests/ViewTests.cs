// Jobs of the view itself: Install, licence, start page, Uninstall.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Cognex.Cnx.ComponentModel;
using DRAVEVIO.Robotics.IntegratedVision;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.Tps.Taf;
using Xunit;

namespace IntegratedVision.Tests
{
    /// <summary>
    /// Install and Uninstall work on the sample controller that Sandbox points IV_CONTROLLER_DIR
    /// at.
    /// </summary>
    public class ViewTests : Sandbox
    {
        [Fact]
        public void InstallCreatesTheIvFolderAndAcceptsAnExistingOne()
        {
            using (var view = new TpsViewIntegratedVision())
            {
                // With this second argument Install only prepares the controller side: it creates
                // HOME/IV and opens no licence or operator form.
                Assert.True(((ITpsViewSetup)view).Install(null, "IntegratedVisionInstaller"));
                Assert.True(Directory.Exists(Path.Combine(Home, "IV")));
                File.WriteAllText(EulaFile, "Licence terms.");
                Assert.True(((ITpsViewSetup)view).Install(null, "IntegratedVisionInstaller"));
                // eula.txt now exists, yet this kind of Install still creates neither form. Only
                // the install with a null second argument followed by Show opens them, as the
                // tests below do.
                Assert.Null(Get<TpsForm_Eula>(view, "_eulaForm"));
                Assert.Null(Get<TpsForm_Operator>(view, "_operatorForm"));
                ((ITpsViewSetup)view).Uninstall();

                // Without a reachable controller Install fails.
                Environment.SetEnvironmentVariable("IV_CONTROLLER_DIR", Path.Combine(Folder, "none"));
                // With IV_CONTROLLER_DIR pointing at a folder that does not exist, Install returns
                // false.
                Assert.False(((ITpsViewSetup)view).Install(null, "IntegratedVisionInstaller"));
                ((ITpsViewSetup)view).Uninstall();
            }
        }

        [Fact]
        public void LicenceShowsTheFileAndAcceptDeletesItAndOpensTheViews()
        {
            var view = InstallWithLicence();
            var eula = Get<TpsForm_Eula>(view, "_eulaForm");
            Assert.True(eula.Visible);
            // The licence page shows the contents of eula.txt as they are.
            Assert.Equal("Licence terms for the test.", Get<TextBox>(eula, "_textBox").Text);

            Click(Get<MenuItem>(eula, "_okMenuItem"));
            Assert.False(eula.Visible);
            // Accepting deletes eula.txt, so the licence is only shown until it is accepted once.
            Assert.False(File.Exists(EulaFile));
            Assert.True(Get<TpsForm_Operator>(view, "_operatorForm").Visible);
            Assert.True(StartButton(view, "_operatorButton").Visible && StartButton(view, "_serviceButton").Enabled);
            ((ITpsViewSetup)view).Uninstall();
        }

        [Fact]
        public void LicenceLaterClosesThePageAndKeepsTheViewsShut()
        {
            var view = InstallWithLicence();
            var eula = Get<TpsForm_Eula>(view, "_eulaForm");

            Click(Get<MenuItem>(eula, "_cancelMenuItem"));
            Assert.False(eula.Visible);
            Assert.True(File.Exists(EulaFile));
            // Postponing keeps the file for the next start and creates no operator form.
            Assert.Null(Get<TpsForm_Operator>(view, "_operatorForm"));
            foreach (string name in new[] { "_operatorButton", "_serviceButton", "_lblOperatorView", "_lblServiceOptions" })
                Assert.False(Get<Control>(view, name).Visible || Get<Control>(view, name).Enabled, name);
            ((ITpsViewSetup)view).Uninstall();
        }

        [Fact]
        public void StartPageButtonsOpenTheOperatorAgainAndTheServiceView()
        {
            var view = new TpsViewIntegratedVision();
            // With no eula.txt, Install followed by Show goes straight to the operator view.
            Assert.True(((ITpsViewSetup)view).Install(null, null));
            view.Show();
            var op = Get<TpsForm_Operator>(view, "_operatorForm");
            var display = Get<CameraDisplay>(op, "_cnxHmiDisplay");
            Assert.True(op.Visible);
            Assert.True(Pump(() => display.ConnectionState == CnxConnectionState.Connected));

            Click(op, "Close");
            // Closing the operator form disconnects its camera display and returns to the start
            // page.
            Assert.True(Pump(() => display.ConnectionState == CnxConnectionState.Disconnected));
            Assert.False(op.Visible);
            Assert.Equal(new[] { "Operator", "Service" }, new[] { Get<Control>(view, "_lblOperatorView").Text, Get<Control>(view, "_lblServiceOptions").Text });
            foreach (string name in new[] { "_operatorButton", "_serviceButton", "_lblOperatorView", "_lblServiceOptions" })
                Assert.True(Get<Control>(view, name).Visible && Get<Control>(view, name).Enabled, name);
            Assert.Equal(Color.White.ToArgb(), StartButton(view, "_operatorButton").BackColor.ToArgb());
            Assert.Equal(Color.White.ToArgb(), StartButton(view, "_serviceButton").BackColor.ToArgb());

            // OnClick is called by reflection because the picture button is not clicked through a
            // menu.
            Call(StartButton(view, "_operatorButton"), "OnClick", EventArgs.Empty);
            // The start button reuses the existing operator form, which connects again when it is
            // shown.
            Assert.Same(op, Get<TpsForm_Operator>(view, "_operatorForm"));
            Assert.True(op.Visible);
            Assert.True(Pump(() => display.ConnectionState == CnxConnectionState.Connected));

            Call(StartButton(view, "_serviceButton"), "OnClick", EventArgs.Empty);
            Assert.True(Get<TpsForm_Service>(view, "_serviceForm").Visible);
            ((ITpsViewSetup)view).Uninstall();
        }

        [Fact]
        public void UninstallDisconnectsTheCameraAndRemovesTheAddress()
        {
            // Installing adds exactly one address to TPU.Net, and Uninstall must take it away
            // again.
            int addresses = DRAVEVIO.Robotics.Dcl.TPU.Net.Count;
            var view = new TpsViewIntegratedVision();
            Assert.True(((ITpsViewSetup)view).Install(null, null));
            Assert.Equal(addresses + 1, DRAVEVIO.Robotics.Dcl.TPU.Net.Count);
            var display = Get<CameraDisplay>(Get<TpsForm_Operator>(view, "_operatorForm"), "_cnxHmiDisplay");
            Assert.True(Pump(() => display.ConnectionState == CnxConnectionState.Connected));

            ((ITpsViewSetup)view).Uninstall();
            Assert.True(Pump(() => display.ConnectionState == CnxConnectionState.Disconnected));
            Assert.Equal(addresses, DRAVEVIO.Robotics.Dcl.TPU.Net.Count);
        }

        string EulaFile { get { return Path.Combine(Home, "IV", "eula.txt"); } }

        TpsViewIntegratedVision InstallWithLicence()
        {
            // The IV folder is created before Install so the licence file already exists when the
            // view starts.
            Directory.CreateDirectory(Path.GetDirectoryName(EulaFile));
            File.WriteAllText(EulaFile, "Licence terms for the test.");
            var view = new TpsViewIntegratedVision();
            Assert.True(((ITpsViewSetup)view).Install(null, null));
            view.Show();
            return view;
        }

        static TpsCtrlPicButtonEx StartButton(TpsViewIntegratedVision view, string name)
        {
            return Get<TpsCtrlPicButtonEx>(view, name);
        }
    }
}
