/*
 * Collects every resource key that the app's .cs and .xaml files look up through TryFindResource
 * or DynamicResource. It then checks that both the EN and CN resource dictionaries define each key
 * as an x:Key attribute.
 */
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace ImageEncrypt.Tests
{
    public class LanguageTests
    {
        [Fact]
        public void BothLanguagesDefineEveryKeyTheCodeLooksUp()
        {
            // The source folder is found from this test file's compile-time path, so the source
            // tree must exist where the tests run.
            string project = Path.Combine(ProjectFolder(), "..", "..", "src", "ImageEncrypt");
            var keys = Directory.EnumerateFiles(project, "*.*", SearchOption.AllDirectories)
                .Where(f => f.EndsWith(".cs") || f.EndsWith(".xaml"))
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), @"(?:TryFindResource\(""|DynamicResource )(\w+)").Cast<Match>())
                .Select(m => m.Groups[1].Value)
                .Distinct()
                .ToList();
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";

            // Without this check, a regex that matched nothing would let the Except checks pass
            // with no keys tested.
            Assert.Contains("website", keys);
            foreach (string language in new[] { "EN", "CN" })
            {
                var defined = XDocument.Load(Path.Combine(project, "Resources", language + ".xaml"))
                    .Root.Elements().Select(e => (string)e.Attribute(x + "Key"));
                Assert.Empty(keys.Except(defined));
            }
        }

        static string ProjectFolder([CallerFilePath] string file = "")
        {
            return Path.GetDirectoryName(file);
        }
    }
}
