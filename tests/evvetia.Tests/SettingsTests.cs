/*
 * Checks that settings changed through one ShadowsocksController are written to disk and read back
 * by a fresh controller. The test makes a new empty temp directory and makes it the current
 * directory, where the settings file is kept. A first controller changes settings and saves them,
 * then a second one reads them. A third instance then checks that turning off remember-password
 * clears the stored password. The finally block puts the old directory back before deleting the
 * temp one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using cc.brirazo.evvetia.Controller;
using cc.brirazo.evvetia.Controller.evvetia;
using cc.brirazo.evvetia.Model;
using cc.brirazo.evvetia.Models;
using Xunit;

namespace evvetia.Tests
{
    /// <summary>
    /// The settings file lives in the current directory, which is the whole process's, so these
    /// tests run alone.
    /// </summary>
    [CollectionDefinition("Settings file", DisableParallelization = true)]
    public class SettingsFileCollection
    {
    }

    /// <summary>
    /// Joining the non-parallel collection keeps any other test from changing the process-wide
    /// current directory while this test runs.
    /// </summary>
    [Collection("Settings file")]
    public class SettingsTests
    {
        [Fact]
        public void SettingsChangedThroughTheControllerAreReadBackByANewInstance()
        {
            // Kept so the finally block can restore it, because the current directory is shared by
            // every test in the process.
            string oldDirectory = Environment.CurrentDirectory;
            // The "N" format gives 32 hex digits with no hyphens, so each run gets its own folder
            // and never reads a settings file left by an earlier run.
            string directory = Path.Combine(Path.GetTempPath(), "evvetia-settings-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            try
            {
                Environment.CurrentDirectory = directory;

                var first = new ShadowsocksController();
                // In a new empty directory there is no saved file yet, so the controller starts in
                // its first-time state.
                Assert.True(first.GetCurrentConfiguration().evvetia_isFirstTime);
                first.SetSecurities("someone@b.cc", "secret", true);
                first.ToggleGlobal(true);
                first.SetVpnMode(2);
                first.SaveUsingLanguage("en");
                first.SetServers(new List<Server> { new Server { server = "127.0.0.1", server_port = 10443, evvetia_node = new EvvetiaLinesConfigTable.LineNode { groupId = 7 } } }, 11080);
                first.SelectServerIndex(0);
                first.SetLineTarget(IneLineTarget.TargetTypeEnum.Group, "7");
                first.SaveFilterRules(new List<FilterRule> { new FilterRule { FilterText = "game.exe" } });
                first.SaveReadSystemMessageId(42);
                first.SetVipOrderId("order-1");
                // These two fields are set directly on the object the controller returns, under a
                // lock on that object, rather than through a setter.
                Configuration config = first.GetCurrentConfiguration();
                lock (config)
                {
                    config.evvetia_isFirstTime = false;
                    config.ws_domain = "http://127.0.0.1:18080";
                }
                // Writes the configuration, including the two direct edits, before the second
                // controller reads the file.
                first.Save();

                var second = new ShadowsocksController();
                Configuration read = second.GetCurrentConfiguration();
                // Building a controller makes it ShadowsocksController.Instance, so the newest
                // instance replaces the first.
                Assert.Same(second, ShadowsocksController.Instance);
                Assert.False(read.evvetia_isFirstTime);
                Assert.Equal("http://127.0.0.1:18080", read.ws_domain);
                Assert.Equal("someone@b.cc", read.evvetia_userid);
                Assert.Equal("secret", read.evvetia_password);
                Assert.True(read.evvetia_rememberPassword);
                Assert.True(read.global);
                Assert.Equal(2, read.evvetia_vpnMode);
                Assert.Equal("en", read.evvetia_lang);
                Assert.Equal(10443, read.configs[0].server_port);
                Assert.Equal(7, read.configs[0].evvetia_node.groupId);
                Assert.Equal(IneLineTarget.TargetTypeEnum.Group, read.evvetia_lineTargetType);
                Assert.Equal("7", read.evvetia_lineTargetId);
                Assert.Equal("game.exe", read.evvetia_filterRules[0].FilterText);
                Assert.Equal(new List<long> { 42 }, second.GetReadSystemMessageId());
                Assert.Equal("order-1", second.GetVipOrderId());

                // After remember-password is switched off, a third controller reads an empty
                // password back from disk.
                second.ToggleRememberPassword(false);
                Assert.Equal("", new ShadowsocksController().GetCurrentConfiguration().evvetia_password);
            }
            finally
            {
                // The directory is restored first, so the temp folder is no longer the process's
                // current directory when it is deleted with everything in it.
                Environment.CurrentDirectory = oldDirectory;
                Directory.Delete(directory, true);
            }
        }
    }
}
