/*
 * Drives the player from the start into the 2D editor and presses Exit twice through the exit
 * panel. The first message box is answered No, and a dump of the editor's tip shows the editor is
 * still open. The second is answered Yes, after which the player ends before the final dump UIRoot
 * command is read.
 */
using System;
using MinoLix.Tests.Network;
using Xunit;

namespace MinoLix.Tests.Player
{
    /// <summary>The exit menu from the start on typed input: the hover zone opens it, Exit asks, the answer decides.</summary>
    [Collection("Network")]
    public class ExitMenuTests
    {
        private readonly NetworkFixture m_Fixture;

        public ExitMenuTests(NetworkFixture fixture)
        {
            m_Fixture = fixture;
        }

        [Fact]
        public void ExitAsksAndNoStaysWhileYesQuits()
        {
            // Clicks the panel's hover button and then its Exit button; the same pair is used for
            // both attempts.
            string[] exit = { "click UIRoot/MainBarCanvas/m_btnOnExitPanel", "click UIRoot/MainBarCanvas/m_btnOnExitPanel/m_ExitBtn" };
            var lines = new System.Collections.Generic.List<string>(PlanDrawingTests.IntoTheEditor);
            lines.AddRange(exit);
            lines.AddRange(new[] { "dump UIRoot/MessageBoxCanvas", "click UIRoot/MessageBoxCanvas/NoBtn", "dump UIRoot/Draw2DCanvas/m_textTip" });
            lines.AddRange(exit);
            lines.AddRange(new[] { "click UIRoot/MessageBoxCanvas/YesBtn", "dump UIRoot" });

            string strOutput = PlanDrawingTests.RunPlayer(m_Fixture, lines.ToArray());

            Assert.Contains("m_textMessageContent  [Text \"是否放弃修改?\"]", strOutput);
            // The echoed dump command followed directly by the m_textTip line shows the 2D canvas
            // still exists after No.
            Assert.Contains("> dump UIRoot/Draw2DCanvas/m_textTip\nm_textTip", strOutput);
            Assert.Contains("> click UIRoot/MessageBoxCanvas/YesBtn", strOutput);
            // The trailing newline keeps this from matching the earlier scoped dumps; its absence
            // shows the player stopped reading input after Yes.
            Assert.DoesNotContain("> dump UIRoot\n", strOutput);
        }
    }
}
