/*
 * Boots the game through Play, drives it with text commands and checks three things: the printed
 * trace, the scenes Engine.Loaded reports and the static state the scene scripts keep. Each test
 * boots afresh. The save test boots twice on one preferences file, so values chosen in the first
 * run must be found by the second.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BootTests
{
	[Theory]
	[InlineData(false, "GUI_menu 2")]
	[InlineData(true, "GUI_menu 1")]
	public void BootGoesFromTheLogoToTheNameEntryOfThePlatformsMenu(bool iphone, string menu)
	{
		string printed = Play.Boot(iphone) + Play.Do("wait 2", "show");
		// The trace must show the preload, the additive manager and the menu in this order, yet
		// Engine.Loaded is expected to hold only the manager and the menu.
		Assert.Contains("LoadLevel scene_preload\nLoadLevelAdditive scene_manager\nLoadLevel " + menu, printed);
		Assert.Equal(new[] { "scene_manager", menu }, Engine.Loaded);
		Assert.Contains("on: menuName", printed);
		Assert.Contains("text field: []", printed);
		Assert.Equal(iphone ? 0 : 2, scene_manager_script.plateforme);
		Assert.True(Play.Get<AudioSource>("musiqueSource").isPlaying);
	}

	[Fact]
	public void ASecondStartFindsTheSavedNameAndVolumes()
	{
		// A fresh temporary file keeps the saved preferences apart from other runs, and the
		// finally block removes it even when an assertion fails.
		string file = System.IO.Path.GetTempFileName();
		try
		{
			Play.Boot(prefsFile: file);
			Play.Do("type Ann", "wait 0.1", "press validName", "press togOpt", "slide slider1 0.8", "slide slider2 0.25");
			string shown = Play.Boot(prefsFile: file) + Play.Do("wait 2", "show");
			Assert.Contains("msg: Welcome - Ann\n", shown);
			Assert.Contains("on: menuBase\n", shown);
			// The expected 0.2 equals 0.8 times 0.25, the two slider values set before the reboot,
			// and it is compared to three decimals.
			Assert.Equal(0.2f, scene_manager_script.musiqueSource_S.volume, 3);
		}
		finally { System.IO.File.Delete(file); }
	}

	/// <summary>The library calls no scene uses: texts, screen scale, page loads, the loading image, the XML reader.</summary>
	[Fact]
	public void LibraryCallsWorkOnTheirOwn()
	{
		Play.Boot(true);
		Assert.Equal("Welcome", scene_manager_script.textID(0));
		scene_manager_script.langue = SystemLanguage.French.ToString();
		Assert.Equal("Crédits", scene_manager_script.textID(6));
		Assert.Equal((158, 105, 48), (scene_manager_script.scaleX(33), scene_manager_script.scaleY(33), scene_manager_script.scaleX(10)));
		scene_manager_script.gotoPage("GUI_fin 1");
		Assert.Contains("LoadLevel GUI_fin 1", Play.Do("wait 0.02"));
		preload_script.hide();
		Assert.Equal(0, preload_script.loading.color.a);
		// Read("a") walks the tags inside a: b, whose name keeps its attribute and whose content
		// is trimmed, the closing b, c, the closing c, and then gives false at the closing a.
		// Plain Read() then goes on to d, its closing tag, and false at the end of the text.
		var xml = new TinyXmlReader("<a><b x=\"1\"> one </b><c>two</c></a><d>three</d>");
		Assert.True(xml.Read());
		Assert.Equal("a", xml.tagName);
		Assert.True(xml.Read("a"));
		Assert.Equal("b x=\"1\"", xml.tagName);
		Assert.Equal("one", xml.content);
		Assert.True(xml.Read("a"));
		Assert.False(xml.isOpeningTag);
		Assert.True(xml.Read("a"));
		Assert.Equal("two", xml.content);
		Assert.True(xml.Read("a"));
		Assert.False(xml.Read("a"));
		Assert.True(xml.Read());
		Assert.Equal("three", xml.content);
		Assert.True(xml.Read());
		Assert.False(xml.Read());
		// A self-closing tag keeps its slash in the name, has empty content and is followed by no
		// closing tag.
		var lone = new TinyXmlReader("<a/>");
		Assert.True(lone.Read());
		Assert.Equal(("a/", ""), (lone.tagName, lone.content));
		Assert.False(lone.Read());
	}
}
