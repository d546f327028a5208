using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Jint;
using Jint.Parser;
using Valberio.Lansatix.Core.Library;
using Valberio.Lansatix.Core.Scripting;
using Valberio.Lansatix.Core.ViewModels;
using Xunit;

namespace ValberioLansatix.Tests
{
    // Scripts run on Jint 2.10.4 with the ScriptingApi as `smd` (ScriptingEngineService, the store's ScriptModel and the
    // builder need WPF types, so they are not built here; the device view models neither, so no device is selected).
    public class ScriptTests
    {
        // A snippet is placed as its parts joined (CodeTextboxHost.PlaceSnippet); once its placeholders are filled it is
        // JavaScript, and every smd member it names is one the API has.
        [Theory]
        [InlineData("ForLoop")]
        [InlineData("WhileLoop")]
        [InlineData("Foreach")]
        [InlineData("If")]
        [InlineData("Ifelse")]
        [InlineData("Switch")]
        [InlineData("MoveExample")]
        [InlineData("MoveExampleSMD4")]
        [InlineData("Move10Seconds")]
        [InlineData("SMD4Tutorial")]
        [InlineData("SMD3Tutorial")]
        [InlineData("TCSMD3")]
        [InlineData("TCSMD4")]
        public void SnippetIsJavaScriptOnTheApi(string snippet)
        {
            var code = string.Concat((string[])typeof(SnippetLibrary).GetProperty(snippet).GetValue(new SnippetLibrary()));
            new JavaScriptParser().Parse(Regex.Replace(code, @"/\* \w+ \*/", "x"));
            var api = typeof(ScriptingApi).GetMethods().Select(m => m.Name).ToList();
            Assert.All(Regex.Matches(code, @"smd\.(\w+)\(").Cast<Match>(), m => Assert.Contains(m.Groups[1].Value, api));
        }

        // Jint picks the setter or the getter of a pair by the arguments; both, and a move, reach the API, which refuses
        // them while no device is selected; an argument the API checks first is refused with its own message.
        [Theory]
        [InlineData("smd.RunCurrent(0.5)", "No devices selected")]
        [InlineData("smd.RunCurrent()[0]", "No devices selected")]
        [InlineData("smd.MoveRelative(10)", "No devices selected")]
        [InlineData("smd.StartHome('up')", "Value not valid, set '+' for positive direction or '-' for negative direction")]
        [InlineData("smd.Select([-1])", "Value -1 out of range")]
        public void ApiCallReachesTheApi(string script, string error)
        {
            var engine = new Engine().SetValue("smd", new ScriptingApi(null, new ObservableCollection<DeviceBaseClassViewModel>()));
            Assert.False(engine.Execute("smd.Select('COM3')").GetCompletionValue().AsBoolean());
            var ex = Assert.Throws<TargetInvocationException>(() => engine.Execute(script));
            Assert.Equal(error, ex.InnerException.Message);
        }
    }
}
