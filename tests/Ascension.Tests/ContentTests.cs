/*
 * Checks that every asset name the game refers to exists under the built Content folder with
 * exactly that case and loads as the type the code asks for. AssetNames gathers the names from
 * Load<T>("...") literals in the sources, from the level flavour XML and from fixed lists of names
 * put together at run time. The single test loads each name through a reflected generic Load<T>
 * and hands the result to Check, which checks the parts the drawing code reads from models and
 * effects. Failures are collected rather than thrown, so one run reports every broken asset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Ascension.Tests
{
    /// <summary>
    /// Every asset the code names (Load&lt;T&gt; literals in the sources, the level flavours, the menu
    /// backgrounds, GameLibrary's audio) loads from the committed Content folder with the right shape.
    /// </summary>
    public class ContentTests : IClassFixture<BareGame>
    {
        /// <summary>
        /// Maps the type name as written inside Load&lt;...&gt; to the runtime type; XnaTexture2D
        /// is another spelling of Texture2D. A Load call naming any other type makes AssetNames
        /// throw KeyNotFoundException.
        /// </summary>
        static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>
        {
            ["Texture2D"] = typeof(Texture2D), ["XnaTexture2D"] = typeof(Texture2D), ["Model"] = typeof(Model),
            ["Effect"] = typeof(Effect), ["SpriteFont"] = typeof(SpriteFont), ["Song"] = typeof(Song), ["SoundEffect"] = typeof(SoundEffect),
        };

        readonly BareGame bare;

        public ContentTests(BareGame bare)
        {
            this.bare = bare;
        }

        static Dictionary<string, Type> AssetNames()
        {
            // Walks up from the test binary folder to the one holding Ascension/Ascension.csproj;
            // reaching the file-system root without finding it ends in a NullReferenceException.
            var repo = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(repo.FullName, "Ascension", "Ascension.csproj")))
                repo = repo.Parent;
            var names = new Dictionary<string, Type>();
            foreach (string file in Directory.EnumerateFiles(repo.FullName, "*.cs", SearchOption.AllDirectories))
            {
                string rel = Path.GetRelativePath(repo.FullName, file).Replace('\\', '/');
                // The test project and build output are skipped, so only the game's own sources
                // contribute names.
                if (rel.StartsWith("tests/") || rel.Contains("/bin/") || rel.Contains("/obj/"))
                    continue;
                // Group 1 is the type, group 2 a verbatim @ if present, group 3 the literal's
                // text. A regular literal writes a backslash as two, so "Models\\ship" becomes
                // Models\ship, while a verbatim one is kept as written. A name seen twice keeps
                // the type of its last match.
                foreach (Match m in Regex.Matches(File.ReadAllText(file), @"Load<(\w+)>\((@?)""([^""]+)""\)"))
                    names[m.Groups[2].Value == "@" ? m.Groups[3].Value : m.Groups[3].Value.Replace(@"\\", @"\")] = Types[m.Groups[1].Value];
            }
            string flavours = Path.Combine(repo.FullName, "Ascension", "Levels", "levelflavours.xml");
            // The flavour file is optional: every child of a TexturePaths element is a texture
            // name and every BackgroundMusicPath value a song.
            if (File.Exists(flavours))
            {
                var xml = XDocument.Load(flavours);
                foreach (var e in xml.Descendants("TexturePaths").Elements())
                    names[e.Value] = typeof(Texture2D);
                foreach (var e in xml.Descendants("BackgroundMusicPath"))
                    names[e.Value] = typeof(Song);
            }
            // Built at run time: BackgroundScreen's 16 menu backgrounds, GameLibrary's songs, sounds and particles.
            foreach (string theme in new[] { "gray_matter_", "hot_nebula_", "ice_field_", "thick_rb_" })
                for (int i = 0; i < 4; i++)
                    names[@"Textures\" + theme + i] = typeof(Texture2D);
            foreach (string song in "menu defeat levelend victory level1 level2 level3 level4 track1 track4 track5 track6 track7 track8 track9 track10".Split(' '))
                names[@"Music\" + song] = typeof(Song);
            foreach (string sfx in ("menu_confirm basic_attack hyper_charge hyper_fire enemy_explosion destruction_pod_thrown destruction_pod_detonate " +
                                    "destruction_pod_fizzle destruction_pod_damage special_regen charge detonation").Split(' '))
                names[@"Sounds\" + sfx] = typeof(SoundEffect);
            names["explosion"] = typeof(Texture2D);
            return names;
        }

        /// <summary>
        /// A model needs a first mesh with a positive bounding-sphere radius; a model with no
        /// meshes throws there, and that is recorded as a failure. Models under InstancedModels\,
        /// other than satellite2, must carry an effect with a HardwareInstancing technique and
        /// World, View and Projection parameters, and all other models must use BasicEffect. A
        /// plain Effect needs meterValue and Color parameters and at least one pass. Any other
        /// asset passes once it has loaded.
        /// </summary>
        static void Check(string name, object asset)
        {
            if (asset is Model model)
            {
                Assert.True(model.Meshes[0].BoundingSphere.Radius > 0);
                bool instanced = name.StartsWith(@"InstancedModels\") && name != @"InstancedModels\satellite2";
                foreach (var fx in model.Meshes.SelectMany(m => m.MeshParts).Select(p => p.Effect))
                {
                    if (!instanced)
                    {
                        Assert.IsType<BasicEffect>(fx);
                        continue;
                    }
                    Assert.NotNull(fx.Techniques["HardwareInstancing"]);
                    foreach (string p in new[] { "World", "View", "Projection" })
                        Assert.NotNull(fx.Parameters[p]);
                }
            }
            else if (asset is Effect effect)
            {
                Assert.NotNull(effect.Parameters["meterValue"]);
                Assert.NotNull(effect.Parameters["Color"]);
                Assert.NotEmpty(effect.CurrentTechnique.Passes);
            }
        }

        [Fact]
        public void Every_named_asset_loads_with_what_the_code_needs()
        {
            // A ContentManager of its own, rooted at Content and resolving the graphics device
            // through the fixture game's services.
            var content = new ContentManager(bare.Game.Services, "Content");
            var failures = new List<string>();
            // Ordinal ordering makes the failure list come out in the same order on every run.
            foreach (var (name, type) in AssetNames().OrderBy(n => n.Key, StringComparer.Ordinal))
            {
                try
                {
                    // Exact case: a second ContentManager (BackgroundScreen's) has no cache to hide a miscased name.
                    Assert.True(File.Exists(Path.Combine(AppContext.BaseDirectory, "Content", name.Replace('\\', '/') + ".xnb")), "no file with this exact name");
                    // The asset type is only known at run time, so Load<T> is closed over it by
                    // reflection.
                    var load = typeof(ContentManager).GetMethod(nameof(ContentManager.Load)).MakeGenericMethod(type);
                    Check(name, load.Invoke(content, new object[] { name }));
                }
                catch (Exception ex)
                {
                    // Invoke wraps the loader's exception in TargetInvocationException, so the
                    // inner message is the one reported.
                    failures.Add(name + ": " + (ex.InnerException ?? ex).Message);
                }
            }
            content.Unload();
            Assert.True(failures.Count == 0, string.Join("\n", failures));
        }
    }
}
