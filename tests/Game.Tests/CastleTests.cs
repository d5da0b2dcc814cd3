// The Castle server configuration, event log and dynamic text (jobs 32-34).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Castle;
using UnityEngine;
using Xunit;

public class CastleTests {
	[Fact]
	public void ServerConfIsFoundAndMakesTheConnection() {
		// Without server.conf the scene's site URLs are used and kept beside it as a backup.
		TestGame.Boot();
		var setup = CastleSetup.get();
		// With no server.conf the setup builds the v2 connection, and its auth URL is the
		// production base URL followed by the scene's auth path.
		var made = Assert.IsType<cmWebConnection_SableAPI_v2>(setup.castleConnection);
		Assert.Equal(setup.productionBaseURL + setup.sable_authURL, made.AuthURL);
		cmConfiguration backup;
		// The backup sits at the local app data configuration path with ".bck" appended; Read
		// reports through its return value whether the file parsed.
		Assert.True(cmConfiguration.Read(cmFactory.getLocalAppDataLocation() + ".bck", out backup));
		Assert.Equal(setup.productionBaseURL + setup.sable_DataSaveURL, backup.DataSaveURL);
		// Only the backup exists at this point, and the test expects it not to count as a found
		// configuration.
		Assert.False(cmFactory.tryFindConfiguration(setup.applicationName, out backup));

		// A written server.conf is found and wins on the next connection (as logging out makes it).
		var conf = new cmConfiguration { Server = cmConfiguration.ServerType.SABLEv1, AuthenticationURL = "http://portal.invalid/auth",
			ForgotPasswordURL = "http://portal.invalid/forgot", ProxyURL = "proxy.invalid:3128" };
		// The file goes into persistentDataPath under CONF_NAME, where tryFindConfiguration then
		// finds it.
		Assert.True(cmConfiguration.Write(Path.Combine(Application.persistentDataPath, cmConfiguration.CONF_NAME), conf));
		cmConfiguration found;
		Assert.True(cmFactory.tryFindConfiguration(setup.applicationName, out found));
		Assert.Equal(conf.AuthenticationURL, found.AuthenticationURL);
		// Rebuilding the connection reads the found file; its SABLEv1 server type yields the v1
		// connection carrying the file's three URLs.
		setup.ResetConnection();
		var v1 = Assert.IsType<cmWebConnection_SableAPI_v1>(setup.castleConnection);
		Assert.Equal(conf.AuthenticationURL, v1.AuthURL);
		Assert.Equal(conf.ForgotPasswordURL, v1.ForgotPasswordURL);
		Assert.Equal(conf.ProxyURL, v1.ProxyServer);
	}

	[Fact]
	public void ServerConfOfAnotherKindIsNotFound() {
		TestGame.Boot(false);
		// The configuration path holds XML with a different root element, so the lookup must fail
		// rather than take it.
		File.WriteAllText(cmFactory.getLocalAppDataLocation(), "<other/>");
		cmConfiguration found;
		Assert.False(cmFactory.tryFindConfiguration("stub", out found));
	}

	[Fact]
	public void SessionLogKeepsEventsAtTheThreshold() {
		TestGame.Boot();
		// The GUID suffix keeps these ids unique, so lines left in the log by earlier runs cannot
		// match.
		string id = "ev" + Guid.NewGuid().ToString("N");
		// HIGH priority meets the threshold, so this line is written; its text holds quotes, an
		// ampersand and a line break.
		cmManager.AddEvent(id + "high", cmEvent.EventClass.USER_CHOICE, cmEvent.EventPriority.HIGH, cmEvent.EventInstance.BEGIN, "a \"quoted\" & line\nbreak", "v1");
		// LOW priority falls below the threshold and is left out.
		cmManager.AddEvent(id + "low", cmEvent.EventClass.USER_CHOICE, cmEvent.EventPriority.LOW, cmEvent.EventInstance.BEGIN, string.Empty, "v2");
		// HIGH priority but an empty id: the event is dropped, and the marker sits in the text so
		// the search would find it if it were written.
		cmManager.AddEvent(string.Empty, cmEvent.EventClass.USER_CHOICE, cmEvent.EventPriority.HIGH, cmEvent.EventInstance.BEGIN, id + "noid", "v3");
		// Session logs accumulate in dataPath, so the newest by last write time is the one this
		// run wrote.
		string log = Directory.GetFiles(Application.dataPath, "session_*_" + CastleSetup.get().applicationName + ".log").OrderBy(File.GetLastWriteTimeUtc).Last();
		string text = File.ReadAllText(log);
		Assert.Contains(id + "high", text);
		Assert.DoesNotContain(id + "low", text);
		Assert.DoesNotContain(id + "noid", text);
		string line = Array.Find(File.ReadAllLines(log), l => l.Contains(id + "high"));
		Assert.Contains("HIGH, USER_CHOICE, BEGIN", line);
		Assert.Contains("v1", line);
	}

	[Fact]
	public void TextReferencesRenderAndFollowChanges() {
		var m = new dtManager();
		var name = dtText.makeText(m, "name", "Ada");
		// "$$" renders as a single "$", and a reference such as "$name" ends at the following
		// comma or period.
		var greet = dtText.makeText(m, "greet", "Hi $name, it costs $$5. $name.");
		Assert.Equal("Hi Ada, it costs $5. Ada.", greet.Value);
		string seen = null;
		greet.OnValueChange += v => seen = v;
		// Setting RawValue on a referenced text re-renders each text that names it and raises
		// OnValueChange with the new value.
		name.RawValue = "Bo";
		Assert.Equal("Hi Bo, it costs $5. Bo.", greet.Value);
		Assert.Equal(greet.Value, seen);

		// An alias forwards what is set on it to the aliased text and reads it back from there.
		var nick = dtTextAlias.makeTextAlias(m, "nick", name);
		nick.RawValue = "Cy";
		Assert.Equal("Cy", name.Value);
		Assert.Equal("Hi Cy, it costs $5. Cy.", greet.Value);
		name.RawValue = "Di";
		Assert.Equal("Di", nick.RawValue);
		// makeAlias gives the reference form, "$" followed by the id.
		Assert.Equal("$nick", dtTextAlias.makeAlias(nick));
		// A "$" without an id after it stays as it is.
		Assert.Equal("$ b a$", dtText.makeText(m, "lit", "$ b a$").Value);
		// Two texts that name each other pass a change on once each, and stop.
		var ping = dtText.makeText(m, "ping", "ping");
		var pong = dtText.makeText(m, "pong", "pong $ping");
		ping.RawValue = "ping $pong";
		// Only the start is checked, because the cycle stops after one pass each way.
		Assert.StartsWith("pong ping pong", pong.Value);
	}

	[Fact]
	public void WrittenTextsAndFontsAreReadBack() {
		var source = new dtManager();
		var texts = new List<dtTextInterface> { dtText.makeText(source, "name", "Ada"), dtText.makeText(source, "greet", "<b>Hi</b> $name") };
		// The colour's last byte, 0x80 = 128, gives an alpha of 128/255 ≈ 0.50, which is checked
		// below to two places.
		var font = new dtFont(source, new dtFontData { _uid = "big", _size = 30, _color = "#FF000080" });
		var alias = new dtFontAlias(source, new dtFontAliasData { _uid = "title", _aliasedFont = "big" });
		var writer = new dtWriter_CSharpXML();
		writer.addText(texts);
		writer.addFont(new List<dtFont> { font });
		writer.addFontAlias(new List<dtFontAlias> { alias });
		string path = Path.Combine(TestGame.TempDir(), "texts.xml");
		writer.saveToPath(path);

		var reader = new dtReader_CSharpXML();
		// loadFromResource takes a file path here and returns false when the file is missing, as
		// the last assertion shows.
		Assert.True(reader.loadFromResource(path));
		var target = new dtManager();
		var sources = new dtSourceManager();
		// The target manager must be linked before the file is read, so that the texts and fonts
		// land in it.
		sources.linkManager(target);
		sources.readSourceFile(reader);
		Assert.Equal("<b>Hi</b> Ada", target.getText("greet", false).Value);
		// DomValue is the rendered value with the markup tags stripped.
		Assert.Equal("Hi Ada", target.getText("greet", false).DomValue);
		GUIStyle style = target.getFont("title").UnityStyle;
		Assert.Equal(30, style.fontSize);
		Assert.Equal(0.5f, style.normal.textColor.a, 2);
		// Destroying the source manager removes from the linked manager the texts it read.
		sources.destroy();
		Assert.False(target.hasText("greet"));
		Assert.False(new dtReader_CSharpXML().loadFromResource(Path.Combine(TestGame.TempDir(), "missing.xml")));
	}
}
