/*
 * Tests for the theme runtime: variables resolved from declared defaults and a vars document, live
 * values that report changes, if-elements filtered by their condition, components built from
 * element names, and folder-file templates filled per file. Most tests call UseConfig first and
 * read the result back through Config.Current or the returned config.
 */
using System;
using System.Collections.Generic;
using System.IO;

using System.Xml;
using ThrottleLibrary;
using ThrottleLibrary.Componentes.Events;
using ThrottleLibrary.model;
using ThrottleLibrary.model.macros;
using ThrottleLibrary.model.macros.groups;
using ThrottleLibrary.Util;
using Xunit;
using static Tests.Model.M;

namespace Tests.Model
{
    public class ThemeRuntimeTests
    {
        [Fact]
        public void ConfigurationVariablesComeFromVarsOrTheirDefaults()
        {
            // Title is declared with a default but overridden by the vars document, while Columns
            // has only its default.
            Config config = UseConfig(
                "<configuration><variables>" +
                "<var name='Title' default='Home' type='string'/><var name='Columns' default='4' type='integer(2,6)'/></variables></configuration>",
                "<vars><var name='Title' value='Start'/></vars>");
            // Variables added under the name Clock are read with a prefix, as in #@Clock.Caption#.
            config.AddVariables("Clock", Xml("<configuration><variables><var name='Caption' default='Tick'/></variables></configuration>"));
            Assert.Same(config, Config.Current);
            // Title gives Start from vars, Columns gives its default 4 and Clock.Caption gives its
            // default Tick, so the result is "Start 4 Tick".
            Assert.Equal("Start 4 Tick", Config.Solve("#@Title# #@Columns# #@Clock.Caption#"));
            // parse turns the L marker into its plain text but leaves the live $ reference as it
            // stands.
            Assert.Equal("Hello #$Live#", config.parse("#L:Hello# #$Live#"));
            // An undeclared @ variable resolves to an empty string.
            Assert.Equal("", config.parse("#@Missing#"));
        }

        [Fact]
        public void LiveValuesFillTextsAndTheirChangesReachThem()
        {
            Variables.Set("Test.Value", "7");
            List<Changeable> changes;
            ListenerPool pool = new ListenerPool();
            // The out list holds the changeables for the live references in the text, and the test
            // watches the first one.
            Assert.Equal("n=7", "n=#$Test.Value#".ReplaceSpecial(out changes, pool));
            int changed = 0;
            changes[0].Changed += delegate { changed++; };
            Variables.Set("Test.Value", "8");
            // Setting the same value a second time raises no further Changed, so the count stays
            // at one.
            Variables.Set("Test.Value", "8");
            Assert.Equal(1, changed);
            Assert.Equal("n=8", "n=#$Test.Value#".ReplaceSpecial());
            // Reading an unset live value yields an empty string and, per the next assert, leaves
            // the name existing afterwards.
            Assert.Equal("", "#$Unset.Value#".ReplaceSpecial());
            Assert.True(Variables.Exists("Unset.Value"));
        }

        [Fact]
        public void FlowStatementsKeepOrDropIfElements()
        {
            Config config = UseConfig("<configuration><variables><var name='On' default='true'/><var name='Off' default='false'/></variables></configuration>");
            // The comment and the text node are dropped, and the children of a true if take its
            // place. The nested false if removes c and the outer false if removes d, leaving a, b
            // and e.
            XmlNode page = Xml("<page><!-- note --><icon name='a'/>text<if condition='#@On#'><icon name='b'/><if condition='#@Off#'><icon name='c'/></if></if><if condition='#@Off#'><icon name='d'/></if><icon name='e'/></page>");
            List<string> names = FlowStatements.Filter(page.ChildNodes, config).ConvertAll(n => n.Attributes["name"].Value);
            Assert.Equal(new[] { "a", "b", "e" }, names.ToArray());
        }

        [Fact]
        public void ComponentsAreBuiltByElementName()
        {
            UseConfig();
            // The page has twelve child elements, but only eleven types are expected, so the
            // variables element yields no component.
            XmlNode page = Xml("<page><page/><panel/><row/><icon/><text/><clock/><separator/><pagebreak/><folderfiles path='.'/><images/><recentapps/><variables/></page>");
            List<RootObject> made = Tools.GetComponents(FlowStatements.Filter(page.ChildNodes, Config.Current), null);
            Type[] types = { typeof(Page), typeof(Panel), typeof(Row), typeof(Icono), typeof(Texto), typeof(Clock), typeof(Separator), typeof(PageBreak), typeof(FolderFilesGroup), typeof(ImagesGroup), typeof(RecentAppsGroup) };
            Assert.Equal(types, made.ConvertAll(r => r.GetType()).ToArray());
        }

        [Fact]
        public void AFileNameWithMarkupCharactersFillsATemplateWithChildren()
        {
            UseConfig();
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            // The name holds & and < characters that must survive being put into the XML template
            // through #@Name#.
            File.WriteAllText(Path.Combine(dir, "Tom & <Jerry>.txt"), "");
            XmlElement group = (XmlElement)Xml("<folderfiles><panel name='#@Name#'><text name='#@Name#'/></panel></folderfiles>");
            group.SetAttribute("path", dir);
            ThrottleLibrary.model.inst.Panel parent = Container(0, 0, 100, 100);
            FolderFilesGroup files = new FolderFilesGroup(group, null);
            parent.Add(files);
            files.Init(new ListenerPool());
            // The group itself was added first, so the panel made for the one file is expected at
            // index 1 with the raw file name.
            Assert.Equal("Tom & <Jerry>", ((IMacro)parent.Items[1]).Name);
        }
    }
}
