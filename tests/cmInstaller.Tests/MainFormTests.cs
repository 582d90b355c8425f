/*
 * Opens the main form with an empty installers folder and checks its start state: the first
 * message reports no upgrade packages, the status reads Ready and the steps text includes a fifth,
 * Configure step.
 */
using System.Windows.Forms;
using Xunit;

namespace cmInstaller.Tests
{
    public class MainFormTests
    {
        [Fact]
        public void StartShowsTheStepsAndReportsAnEmptyInstallersFolder()
        {
            Ui.Run(() =>
            {
                using (var lForm = new MainForm())
                {
                    lForm.Show();
                    Ui.Until(() => Ui.Messages.Count > 0);
                    Assert.Contains("No upgrade packages found", Ui.Messages[0]);
                    Assert.Equal("Ready", Ui.Get<Label>(lForm, "uxStatus").Text);
                    Assert.Contains("5. Configure", Ui.Get<RichTextBox>(lForm, "richTextBox1").Text);
                }
            });
        }
    }
}
