/*
 * Tests ChoAppSettings as a configuration object. The first test saves settings to XML, opens that
 * XML in a new instance, and checks that Reset restores the defaults. The second test checks that
 * a value set through one instance can be read through another, and that setting it raises the
 * member set event. The third test checks that a load can be cancelled, and that a member with a
 * bad value either fails the load or, once a handler takes it, is reported while the other members
 * still load.
 */
using System;
using Cinchoo.Core.Configuration;
using Xunit;

namespace ChoBulkFileProcessor.Tests
{
    public class ChoAppSettingsTests : ChoTestFolder
    {
        [Fact]
        public void Settings_file_saved_with_ToXml_opens_with_LoadXml_and_Reset_brings_back_defaults()
        {
            Settings.FileFindMatchingExpr = "*.txt";
            Settings.MoveFiles = false;
            Settings.CopyFiles = true;
            string xml = Settings.ToXml();
            // Reset clears the shared values first, so the asserts below can only pass if LoadXml
            // really applies the XML.
            Settings.Reset();

            ChoAppSettings opened = new ChoAppSettings();
            opened.LoadXml(xml);
            Assert.Equal("*.txt", opened.FileFindMatchingExpr);
            Assert.True(opened.CopyFiles);
            Assert.False(opened.MoveFiles);

            opened.Reset();
            Assert.True(opened.MoveFiles);
            Assert.False(opened.CopyFiles);
            Assert.True(opened.MatchFile);
            Assert.True(opened.WildcardMatch);
        }

        [Fact]
        public void Member_set_through_one_instance_is_read_by_another_and_raises_the_member_set_event()
        {
            string setMember = null;
            EventHandler<ChoConfigurationObjectMemberEventArgs> onSet = (sender, e) => setMember = e.MemberName;
            Settings.AfterConfigurationObjectMemberSet += onSet;
            try
            {
                new ChoAppSettings().Overwrite = true;
            }
            finally
            {
                // The handler is removed in finally, so it does not stay attached to the shared
                // settings for other tests, even if the set throws.
                Settings.AfterConfigurationObjectMemberSet -= onSet;
            }

            Assert.True(new ChoAppSettings().Overwrite);
            Assert.Equal("Overwrite", setMember);
        }

        [Fact]
        public void LoadXml_can_be_cancelled_and_reports_a_bad_member()
        {
            Settings.Overwrite = true;
            // "maybe" cannot be read as a bool, so overwrite fails to load, while transText is a
            // valid value.
            string xml = "<bulkFileProcessorSettings><add key=\"overwrite\" value=\"maybe\" /><add key=\"transText\" value=\"Trim()\" /></bulkFileProcessorSettings>";

            EventHandler<ChoPreviewConfigurationObjectEventArgs> cancel = (sender, e) => e.Cancel = true;
            Settings.BeforeConfigurationObjectLoaded += cancel;
            Settings.LoadXml(xml);
            Settings.BeforeConfigurationObjectLoaded -= cancel;
            Assert.Null(Settings.TransText);

            // With no error handler attached, the bad overwrite value makes the whole load throw.
            Assert.ThrowsAny<Exception>(() => Settings.LoadXml(xml));

            string badMember = null;
            EventHandler<ChoConfigurationObjectMemberErrorEventArgs> handle = (sender, e) => { badMember = e.MemberName; e.Handled = true; };
            Settings.ConfigurationObjectMemberLoadError += handle;
            Settings.LoadXml(xml);
            Settings.ConfigurationObjectMemberLoadError -= handle;
            // The error gives the property name "Overwrite", not the XML key. Setting Handled lets
            // the load go on, so transText is still applied.
            Assert.Equal("Overwrite", badMember);
            Assert.Equal("Trim()", Settings.TransText);
        }
    }
}
