// The translation table (src/Resources/I18n/Traduction.txt) read through I18n.Translate in Arabic.
using System.IO;
using Xunit;

public class TypesTests
{
    [Fact]
    public void LevelLabelIsTranslatedIntoShapedArabic()
    {
        string dir = Path.Combine(Path.GetTempPath(), "fun52-types-" + System.Environment.ProcessId, "levelAR");
        Host.Start(dir, fresh: true);
        File.AppendAllText(Path.Combine(dir, "ConfigFun52a.ini"), "Lang=AR\nConditionsAccept=Yes\n");
        Host.LoadScene("Menu");
        Host.Wait(0.2f);

        Host.Run("call MenuManager.ShowOptions");
        Host.Run("type LevelSlider 1");
        Host.Run("call MenuManager.SetLevel");
        // "سهل" (easy): initial seen, medial heh, final lam, laid out right to left
        Assert.Equal("\uFEDE\uFEEC\uFEB3", Host.Show("LevelDifficultyText"));
    }
}
