/*
 * Checks that each name registered in the GameUtil registration source, found by matching its
 * LuaL_Reg entries, is a function in the Lua GameUtil table, and that there are 195.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The GameUtil table that the start registers.</summary>
public class GameUtilJoinTests : LuaTest
{
    [Fact]
    public void EveryRegisteredNameIsAFunctionInGameUtil()
    {
        string source = File.ReadAllText(Path.Combine(SourceDir(), "src", "GameLuaInterface.Register.cs"));
        MatchCollection names = Regex.Matches(source, "new LuaL_Reg\\(\"(\\w+)\"");
        Assert.Equal(195, names.Count);
        foreach (Match m in names)
            Assert.Equal(m.Groups[1].Value + " function", Lua($"return '{m.Groups[1].Value}', type(GameUtil.{m.Groups[1].Value})").Replace(',', ' '));
    }

    /// <summary>
    /// CallerFilePath is this file's compile-time path, so two directory levels up is the folder
    /// holding tests and src.
    /// </summary>
    static string SourceDir([System.Runtime.CompilerServices.CallerFilePath] string here = "")
    {
        return Path.GetDirectoryName(Path.GetDirectoryName(here));
    }
}
