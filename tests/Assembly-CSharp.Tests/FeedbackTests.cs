/*
 * Covers the feedback form from opening to filing. It checks when a report is accepted or refused,
 * what lands on disk as a save and as a report folder, how input is held while the form is open,
 * and when neither the reminder nor the form shows. It also checks the FTP upload against a local
 * server and looks up fonts by their definition asset.
 */
using System.IO;
using System.Linq;
using System.Net;
using AssemblyCSharp;
using UnityEngine;
using Xunit;

public class FeedbackTests
{
    static string[] reports()
    {
        string folder = Path.Combine(Application.persistentDataPath, "HockeyApp");
        // Each report is one subfolder, and a missing folder counts as no reports.
        return Directory.Exists(folder) ? Directory.GetDirectories(folder) : new string[0];
    }

    [Fact]
    public void SubmitSavesTheGameThenFilesTheReportAndKeepsTheContact()
    {
        Boot.Scene();
        Game.Instance.NewGame(GameSettings.Mode.Gauntlet);
        Boot.Frames(1);
        BugUI form = BugUI.Instance;
        form.Show(true);
        // The form opens with the translated prompt as its description text.
        Assert.Equal(form.EnterText.Translate(), form.EditDescription.Text);
        form.EditName.Text = "N";
        form.EditEmail.Text = "E";
        form.EditDescription.Text = "Too short";
        // "Too short" is refused. The form stays open, and no report, save or message box appears.
        form.OnSubmit();
        Assert.True(form.gameObject.activeSelf);
        Assert.Empty(reports());
        Assert.Empty(Directory.GetFiles(SaveGame.GetSaveGameFolder()));
        Assert.Null(Object.FindObjectOfType<MessageBox>());

        form.EditDescription.Text = "Crash on load";
        form.OnSubmit();
        Assert.False(form.gameObject.activeSelf);
        Assert.Single(Directory.GetFiles(SaveGame.GetSaveGameFolder()));
        // The filed description is the text plus a line naming the reporter and the address in
        // parentheses.
        Assert.Equal("Crash on load\nReported by N (E)", File.ReadAllText(Path.Combine(reports().Single(), "description.txt")));
        Assert.Equal(form.ReportCreationOk.Translate(), Object.FindObjectOfType<MessageBox>().Text.Text);
        Assert.Equal("N", AppSettings.Instance.FeedbackName);
        Assert.Equal("E", AppSettings.Instance.FeedbackEmail);
    }

    [Fact]
    public void TheReminderYesOpensTheFormWhichTakesAllInputUntilClosed()
    {
        Boot.Scene();
        var below = new TestListener();
        // This listener sits under the form, and its empty Seen list later shows the form took
        // every key while open.
        InputManager.Instance.PushListener(below);
        BugUI.ShowFeedbackReminder();
        Object.FindObjectOfType<MessageBox>().OnYes();
        // One frame passes before the form is checked, and by then the reminder's message box is
        // gone.
        Boot.Frames(1);
        BugUI form = BugUI.Instance;
        Assert.True(form.gameObject.activeSelf);
        Assert.Null(Object.FindObjectOfType<MessageBox>());

        form.EditName.Text = new string('n', 200);
        Boot.Key(KeyCode.Escape, 1);
        Assert.False(form.gameObject.activeSelf);
        Assert.Empty(below.Seen);
        // The 200-character name is saved cut to 128 characters when the form closes.
        Assert.Equal(128, AppSettings.Instance.FeedbackName.Length);

        // Without a HockeyApp instance neither the reminder nor the form shows.
        CrashReporter.Instance.HockeyApp = null;
        BugUI.ShowFeedbackReminder();
        form.Show(true);
        Assert.False(form.gameObject.activeSelf);
        Assert.Null(Object.FindObjectOfType<MessageBox>());
    }

    [Fact]
    public void TheTownsFeedbackButtonOpensTheForm()
    {
        Boot.NewDataFolder();
        Assert.Equal(0, Program.Run(new[] { "story" }, new StringReader(Boot.StoryIntro + "tap 1180 677\nwait 5\n")));
        Assert.True(BugUI.Instance.gameObject.activeSelf);
    }

    [Fact]
    public void FtpUploadStoresTheFileOnALoopbackServer()
    {
        string source = Path.GetTempFileName();
        File.WriteAllText(source, "log");
        using (var server = new LoopbackFtpServer())
        {
            FtpStatusCode code;
            // The port comes from the loopback server, so the upload never leaves the machine.
            Assert.True(FTP.UploadFileSync("127.0.0.1", "user", "pass", source, "/upload.txt", out code, server.Port));
            Assert.Equal(FtpStatusCode.ClosingData, code);
            Assert.EndsWith("upload.txt", server.StoredPath);
            Assert.Equal("log", System.Text.Encoding.UTF8.GetString(server.Stored));

            Assert.False(FTP.UploadFileSync("127.0.0.1", "user", "pass", source + ".missing", "/x", out code, server.Port));
            // A missing source file fails with a status code of 0.
            Assert.Equal((FtpStatusCode)0, code);
        }
        // The temporary file is deleted only after the server has been disposed.
        File.Delete(source);
    }

    [Fact]
    public void FontsAreFoundByTheirDefinitionAsset()
    {
        Boot.Scene();
        FontManager fonts = FontManager.Instance;
        Assert.Same(fonts.FontDebugPrefab, fonts.FindGameFont(fonts.FontDebugPrefab.TextAsset));
        Assert.Null(fonts.FindGameFont(new TextAsset()));
    }
}
