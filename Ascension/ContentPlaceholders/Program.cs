// Writes the game's placeholder content straight in MonoGame 3.8.3's XNB formats (the readers in
// MonoGame.Framework/Content/ContentReaders, MGFX v10 for OpenGL): textures, models, effects,
// sound effects and songs (an .ogg made with oggenc beside each song's .xnb). Sprite fonts are
// built separately by fonts.mgcb.  Usage: dotnet run --project Ascension/ContentPlaceholders [contentDir]
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Px = System.Func<double, double, (uint rgb, double a)>;

/// <summary>
/// Main sets root, then calls each writer in turn; every writer builds its bytes in memory and
/// sends them through Xnb, which saves them under root.
/// </summary>
static class Program
{
    /// <summary>
    /// Set once by Main before any writer runs; FilePath resolves every asset against it.
    /// </summary>
    static string root;

    static void Main(string[] args)
    {
        // With no argument the output goes to a Content folder four levels above the build output
        // folder; GetFullPath folds the ".." steps into one absolute path.
        root = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "../../../../Content"));
        Textures();
        Models();
        Gauge();
        // Audio starts oggenc for each song and throws if it fails, so by then every texture,
        // model and effect file has already been written.
        Audio();
        Console.WriteLine("Placeholder content written to " + root);
    }

    static string FilePath(string asset, string ext)
    {
        // Asset names are written with backslashes; they become '/' so that on Unix they make
        // subfolders rather than file names containing backslashes.
        string path = Path.Combine(root, asset.Replace('\\', '/') + ext);
        // Creates folders such as Sounds/ on first use, so callers never need to create them.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        return path;
    }

    // XNB v5, DesktopGL ('d'), uncompressed: header, type readers, shared resource count, body.
    static void Xnb(string asset, string[] readers, int shared, Action<BinaryWriter> body)
    {
        // The header holds the total file size, which is known only once the body is written, so
        // the file is built in memory and patched afterwards.
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        w.Write("XNBd"u8);
        w.Write((byte)5);
        w.Write((byte)0);
        // Size placeholder, overwritten at offset 6 once the body is complete.
        w.Write(0);
        // Each reader entry is a length-prefixed type name followed by an int reader version of 0.
        // In the body, an object is preceded by its reader's position in this list plus one, and 0
        // stands for null.
        w.Write7BitEncodedInt(readers.Length);
        foreach (string r in readers)
        {
            w.Write("Microsoft.Xna.Framework.Content." + r + ", MonoGame.Framework");
            w.Write(0);
        }
        // Shared resources follow the primary object in the body, in the order their 1-based
        // references name them.
        w.Write7BitEncodedInt(shared);
        body(w);
        // Offset 6 lies just past the four magic bytes, the version byte and the flags byte.
        w.Seek(6, SeekOrigin.Begin);
        w.Write((int)ms.Length);
        File.WriteAllBytes(FilePath(asset, ".xnb"), ms.ToArray());
    }

    // ---------------------------------------------------------------- textures
    // Shapes get x, y in -1..1 across the image; colours are 0xRRGGBB with straight alpha.
    static void Tex(string asset, int w, int h, Px f)
    {
        // Four bytes per pixel in R, G, B, A order, rows running top to bottom.
        var d = new byte[w * h * 4];
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++)
            {
                // Samples at pixel centres: for w = 4, columns 0..3 map to -0.75, -0.25, 0.25 and
                // 0.75, so x never reaches ±1.
                var (c, a) = f((x + .5) * 2 / w - 1, (y + .5) * 2 / h - 1);
                // Shape functions return unbounded ramps, such as Disc's (r - len) / soft, so
                // values above 1 or below 0 are clamped here.
                a = Math.Clamp(a, 0, 1);
                int i = (y * w + x) * 4;
                // Premultiplied, as the content pipeline stores textures.
                d[i] = (byte)((c >> 16 & 255) * a + .5);
                // Example: channel 0x90 (144) at a = 0.5 gives (byte)(72 + .5) = 72.
                d[i + 1] = (byte)((c >> 8 & 255) * a + .5);
                d[i + 2] = (byte)((c & 255) * a + .5);
                d[i + 3] = (byte)(a * 255 + .5);
            }
        Xnb(asset, new[] { "Texture2DReader" }, 0, o =>
        {
            // 1 selects reader 0, Texture2DReader, for the primary object.
            o.Write7BitEncodedInt(1);
            o.Write(0); // SurfaceFormat.Color
            o.Write(w);
            o.Write(h);
            o.Write(1); // mip levels
            // Byte count of the single level, w * h * 4.
            o.Write(d.Length);
            o.Write(d);
        });
    }

    static double Len(double x, double y) => Math.Sqrt(x * x + y * y);
    static Px Solid(uint c, double a = 1) => (x, y) => (c, a);
    /// <summary>
    /// Alpha is 1 inside r - soft and 0 beyond r. With r = .95 and soft = .05, a distance of .925
    /// gives alpha .5.
    /// </summary>
    static Px Disc(uint c, double r = .95, double soft = .05) => (x, y) => (c, (r - Len(x, y)) / soft);
    /// <summary>
    /// Taking the smaller distance to either edge gives a ramp 1/40 = .025 wide at both rims. For
    /// r0 = .7 and r1 = .95, distance .8 gives min(.1, .15) * 40 = 4, which clamps to 1.
    /// </summary>
    static Px Ring(uint c, double r0, double r1) => (x, y) => (c, Math.Min(Len(x, y) - r0, r1 - Len(x, y)) * 40);
    // A filled rectangle with a 4-pixel frame.
    static void Panel(string asset, int w, int h, uint fill, uint edge, double a = 1) =>
        Tex(asset, w, h, (x, y) => ((1 - Math.Abs(x)) * w < 8 || (1 - Math.Abs(y)) * h < 8 ? edge : fill, a));
    /// <summary>
    /// Does not blend: wherever p's alpha is .5 or below, q's colour and alpha replace p's
    /// entirely, so p keeps a hard edge at its half-alpha line.
    /// </summary>
    static Px Or(Px p, Px q) => (x, y) => { var r = p(x, y); return r.a > .5 ? r : q(x, y); };

    static Px Stars(uint bg) => (x, y) =>
    {
        // (x + 1) * 512 advances by exactly 1 per pixel on a 1024-wide texture, so each pixel gets
        // its own hash. The int products overflow and wrap, which is fine for hashing.
        uint hash = (uint)((int)((x + 1) * 512) * 73856093 ^ (int)((y + 1) * 512) * 19349663);
        // About one pixel in 1499 becomes a fixed grey-blue star. The output is fully opaque and
        // deterministic, so reruns write identical files.
        return (hash % 1499 == 0 ? 0xB0B8C8u : bg, 1);
    };

    static void Textures()
    {
        Tex(@"MenuSystem\blank", 4, 4, Solid(0xFFFFFF));
        Tex(@"HudAssets\health_pellet", 8, 8, Solid(0xFFFFFF));
        // With soft .5 the disc is fully opaque only within .45 and fades to nothing at .95.
        Tex("damaged", 64, 64, Disc(0xFFFFFF, .95, .5));
        Tex("death-blossom-ring", 256, 256, Ring(0xFFFFFF, .7, .95));
        // 4x4 frames, left to right then down; the disc grows frame by frame.
        Tex("destruction-field", 512, 512, (x, y) =>
        {
            // u and v run from 0 to 4 across the sheet; their integer parts pick the frame column
            // and row, each frame being 128x128 pixels.
            double u = (x + 1) * 2, v = (y + 1) * 2;
            // The frame index is row * 4 + column, from 0 to 15, so the radius grows from .3 in
            // frame 0 to .9 in frame 15. The fractional parts are recentred to -1..1 inside each
            // frame.
            return Disc(0xFF9030, .3 + .04 * ((int)v * 4 + (int)u), .2)(u % 1 * 2 - 1, v % 1 * 2 - 1);
        });
        Tex(@"HudAssets\meter", 256, 256, Ring(0xFFFFFF, .72, .97));
        // The ring wins where its alpha exceeds .5; everywhere else the cross bars, .07
        // half-width, are drawn with hard alpha.
        Tex(@"HudAssets\reticle", 64, 64, Or(Ring(0xFFFFFF, .75, .92), (x, y) => (0xFFFFFF, Math.Abs(x) < .07 || Math.Abs(y) < .07 ? 1 : 0)));
        string[] buttons = { "A", "B", "X", "Y" };
        uint[] buttonColours = { 0x30C040, 0xE03030, 0x3060F0, 0xF0C020 };
        // buttons and buttonColours are parallel arrays indexed by i: a white rim from Ring is
        // drawn over a coloured disc of radius .8.
        for (int i = 0; i < 4; i++)
            Tex(@"ControllerImages\xboxControllerButton" + buttons[i], 64, 64, Or(Ring(0xFFFFFF, .8, .95), Disc(buttonColours[i], .8)));
        string[] themes = { "gray_matter_", "hot_nebula_", "ice_field_", "thick_rb_" };
        uint[] themeColours = { 0x181818, 0x2A0C06, 0x081A2C, 0x1C0A26 };
        // Writes 16 backgrounds, each theme prefix with suffixes 0..3.
        for (int t = 0; t < 4; t++)
            for (int n = 0; n < 4; n++)
                Tex(@"Textures\" + themes[t] + n, 1024, 1024, Stars(themeColours[t] + (uint)n * 0x040404));
        Panel(@"MenuSystem\title", 600, 150, 0x1C2C5C, 0x7090E0);
        Panel(@"MenuSystem\hd-logo-dark", 400, 200, 0x101820, 0x506070);
        Panel(@"MenuSystem\controls", 640, 360, 0x101C28, 0x6080A0);
        Panel(@"MenuSystem\hud", 640, 360, 0x1C1028, 0x9070B0);
        Panel(@"GameScreens\purchase_prompt", 640, 360, 0x102410, 0x60B060);
        // Alpha falls from .95 at the top edge (y = -1) to .7 at the bottom (y = 1).
        Tex(@"MenuSystem\gradient", 256, 64, (x, y) => (0x202838, .95 - .25 * (y + 1) / 2));
        // Alpha .8 applies to frame and fill alike, and Tex premultiplies it into the colour.
        Panel(@"MenuSystem\pausebackground", 256, 256, 0x101018, 0x404060, .8);
        Tex(@"HudAssets\icon_death-blossom", 64, 64, Ring(0xFF40FF, .5, .9));
        Tex(@"HudAssets\icon_hyper-laser", 64, 64, (x, y) => (0x40FFFF, Math.Abs(x) < .2 && Math.Abs(y) < .9 ? 1 : 0));
        Tex(@"HudAssets\icon_destruction-field", 64, 64, Disc(0xFF9030, .8));
        // A plus sign: the smaller axis distance keeps pixels inside one arm, and the larger one
        // limits arm length to .85.
        Tex(@"HudAssets\icon_regenerator", 64, 64, (x, y) => (0x40FF60, Math.Min(Math.Abs(x), Math.Abs(y)) < .22 && Math.Max(Math.Abs(x), Math.Abs(y)) < .85 ? 1 : 0));
        Tex("player_bullet", 32, 32, Disc(0x60F0FF, .9, .5));
        Tex("enemy_bullet", 32, 32, Disc(0xFF5030, .9, .5));
        // Alpha falls linearly to zero at distance 1, so the corners come out transparent.
        Tex("explosion", 64, 64, (x, y) => (Len(x, y) < .4 ? 0xFFF0C0u : 0xFF8020u, 1 - Len(x, y)));
    }

    // ---------------------------------------------------------------- models
    static void Models()
    {
        // BasicEffect models (key 0). Shapes are convex outlines (x, y pairs) lying in the XY plane,
        // nose towards -Y, sized to the collision radii.
        Model(@"PlayerModels\player", 0, 0x30E0FF, 5, 0, Poly(0, -24, 18, 14, 0, 8), Poly(0, -24, 0, 8, -18, 14));
        // z = 8 with h = 2 places the turret between 6 and 10, above the hull, which spans -5..5.
        Model(@"PlayerModels\turret", 0, 0xF0F0F0, 2, 8, Poly(-3, 3, -3, -20, 3, -20, 3, 3));
        Model(@"StandardModels\core-invulnerable", 0, 0x8090B0, 8, 0, Reg(8, 20, 0));
        Model(@"StandardModels\core-vulnerable", 0, 0xFF3040, 8, 0, Reg(8, 20, 0));
        Model("sphere", 0, 0xC060FF, 6, 0, Reg(12, 10, 0));
        Model(@"InstancedModels\satellite2", 0, 0xE0E060, 2, 0, Reg(6, 4.8, 0));
        // A square with circumradius 14.1 turned 45 degrees has corners at about ±9.97, giving an
        // axis-aligned square roughly 20 units wide.
        Model(@"StandardModels\armour-tile", 0, 0x7090C0, 3, 0, Reg(4, 14.1, 45));
        // A quarter of a ring (0..90 degrees); four copies turned by 90 degrees close around the core.
        var shell = new List<double[]>();
        // Six sectors of π/12 (15 degrees) span the quarter. Each sector is a small convex quad
        // between radii 15 and 22, as Model's fan triangulation requires.
        for (int i = 0; i < 6; i++)
        {
            double a0 = i * Math.PI / 12, a1 = a0 + Math.PI / 12;
            shell.Add(Poly(15 * Math.Cos(a0), 15 * Math.Sin(a0), 22 * Math.Cos(a0), 22 * Math.Sin(a0),
                           22 * Math.Cos(a1), 22 * Math.Sin(a1), 15 * Math.Cos(a1), 15 * Math.Sin(a1)));
        }
        Model(@"StandardModels\armoured-shell", 0, 0xD09040, 4, 0, shell.ToArray());
        // Instanced models: each carries its own copy of the instancing effect (own key, own colour).
        Model(@"InstancedModels\glider", 1, 0x40FF40, 4, 0, Poly(0, -20, 17, 10, -17, 10));
        Model(@"InstancedModels\rider", 2, 0xFF9020, 4, 0, Reg(4, 20, 0));
        Model(@"InstancedModels\pincer", 3, 0xFF40C0, 4, 0, Reg(6, 22, 0));
        Model(@"InstancedModels\stealth-fighter", 4, 0xB0D0E0, 3, 0, Poly(0, -20, 15, 12, 0, 6), Poly(0, -20, 0, 6, -15, 12));
        Model(@"InstancedModels\rusher", 5, 0xFF4040, 4, 0, Poly(0, -18, 10, 15, -10, 15));
        Model(@"InstancedModels\strafer", 6, 0xFFFF40, 4, 0, Poly(-19, -6, 19, -6, 19, 6, -19, 6));
        Model(@"InstancedModels\tank", 7, 0xA0C060, 3, 0, Reg(4, 8, 45));
    }

    /// <summary>
    /// Only gathers coordinates into an array of x, y pairs.
    /// </summary>
    static double[] Poly(params double[] xy) => xy;

    // Regular n-gon of circumradius r, first corner at -Y turned by the given angle.
    static double[] Reg(int n, double r, double degrees)
    {
        var p = new double[n * 2];
        for (int i = 0; i < n; i++)
        {
            // Corners are spaced 360/n degrees apart starting from the given angle.
            double a = (degrees + 360.0 * i / n) * Math.PI / 180;
            p[2 * i] = r * Math.Sin(a);
            // Angle 0 gives (0, -r). For n = 4, r = 8 and 45 degrees, the first corner is (5.66,
            // -5.66).
            p[2 * i + 1] = -r * Math.Cos(a);
        }
        return p;
    }

    // Extrudes each outline between z-h and z+h with flat normals (VertexPositionNormal, 16-bit
    // indices). Front faces are clockwise seen from outside, as XNA's default culling expects.
    static void Model(string asset, int instancingKey, uint colour, double h, double z, params double[][] outlines)
    {
        // Six floats per vertex, position then normal. No vertex is shared between triangles,
        // which keeps normals flat.
        var v = new List<float>();
        // Indices are 16-bit, so a model's vertex count has to stay within 65536.
        var ix = new List<ushort>();
        // Largest vertex distance from the origin, written as the radius of a bounding sphere
        // centred on the origin.
        double radius = 0;
        void Tri(double[] a, double[] b, double[] c, double nx, double ny, double nz)
        {
            double ux = b[0] - a[0], uy = b[1] - a[1], uz = b[2] - a[2], wx = c[0] - a[0], wy = c[1] - a[1], wz = c[2] - a[2];
            // The triple product is positive when a, b, c run counterclockwise seen from the side
            // the given normal points to; swapping b and c makes the triangle clockwise from that
            // side.
            if ((uy * wz - uz * wy) * nx + (uz * wx - ux * wz) * ny + (ux * wy - uy * wx) * nz > 0)
                (b, c) = (c, b);
            foreach (var p in new[] { a, b, c })
            {
                // The new vertex's index is the vertex count before it is appended.
                ix.Add((ushort)(v.Count / 6));
                v.AddRange(new[] { (float)p[0], (float)p[1], (float)p[2], (float)nx, (float)ny, (float)nz });
                radius = Math.Max(radius, Math.Sqrt(p[0] * p[0] + p[1] * p[1] + p[2] * p[2]));
            }
        }
        // Sides and bottoms first, tops last: seen from +Z the tops then cover the rest even without a depth buffer.
        foreach (bool top in new[] { false, true })
            foreach (double[] o in outlines)
            {
                int n = o.Length / 2;
                double cx = 0, cy = 0;
                // The centroid of the corners, used only to tell which side of an edge faces
                // outward.
                for (int i = 0; i < n; i++) { cx += o[2 * i] / n; cy += o[2 * i + 1] / n; }
                // i % n wraps the index, so P(n) returns corner 0 and closes the outline.
                double[] P(int i, double zz) => new[] { o[2 * (i % n)], o[2 * (i % n) + 1], zz };
                double cap = top ? z + h : z - h;
                // Fan from corner 0, giving n - 2 triangles; for a square these are (0,1,2) and
                // (0,2,3). This is correct only for convex outlines.
                for (int i = 1; i < n - 1; i++)
                    Tri(P(0, cap), P(i, cap), P(i + 1, cap), 0, 0, top ? 1 : -1);
                // Sides are emitted in the first pass only, together with the bottom caps.
                for (int i = 0; i < n && !top; i++)
                {
                    double[] a = P(i, 0), b = P(i + 1, 0);
                    // (dy, -dx) is perpendicular to the edge; z is irrelevant here, hence the 0
                    // passed to P.
                    double nx = b[1] - a[1], ny = a[0] - b[0], l = Len(nx, ny);
                    // Flips the normal when it points toward the centroid. On a convex outline
                    // this always leaves it pointing outward.
                    if (nx * (a[0] - cx) + ny * (a[1] - cy) < 0) l = -l;
                    // Each side quad is split into two triangles along its diagonal; Tri corrects
                    // their winding.
                    Tri(P(i, z + h), P(i + 1, z + h), P(i + 1, z - h), nx / l, ny / l, 0);
                    Tri(P(i, z + h), P(i + 1, z - h), P(i, z - h), nx / l, ny / l, 0);
                }
            }
        float r = (colour >> 16 & 255) / 255f, g = (colour >> 8 & 255) / 255f, bl = (colour & 255) / 255f;
        // Instanced models embed a compiled MGFX effect read by the generic EffectReader; the
        // others store BasicEffect properties.
        string fx = instancingKey > 0 ? "EffectReader" : "BasicEffectReader";
        // Reader type ids in the body are list positions plus one: ModelReader 1, declaration 2,
        // vertex buffer 3, index buffer 4, effect 5.
        Xnb(asset, new[] { "ModelReader", "VertexDeclarationReader", "VertexBufferReader", "IndexBufferReader", fx }, 3, w =>
        {
            w.Write7BitEncodedInt(1);
            w.Write(1u); // one bone: name (null object), identity transform, no parent, no children
            w.Write7BitEncodedInt(0);
            // Writes 1 at k = 0, 5, 10 and 15, the diagonal of a 4x4 matrix.
            for (int k = 0; k < 16; k++) w.Write(k % 5 == 0 ? 1f : 0f);
            // Bone references are a byte holding index plus one, so 0 means no parent.
            w.Write((byte)0);
            w.Write(0u);
            w.Write(1); // one mesh: name, parent bone 0, bounding sphere, tag, one part
            w.Write7BitEncodedInt(0);
            // 1 refers to bone 0.
            w.Write((byte)1);
            w.Write(0f); w.Write(0f); w.Write(0f); w.Write((float)radius);
            w.Write7BitEncodedInt(0);
            w.Write(1);
            // Vertex offset, vertex count, start index and primitive count, where the primitive
            // count is the number of triangles.
            w.Write(0); w.Write(v.Count / 6); w.Write(0); w.Write(ix.Count / 3);
            w.Write7BitEncodedInt(0);
            w.Write7BitEncodedInt(1); w.Write7BitEncodedInt(2); w.Write7BitEncodedInt(3); // shared VB, IB, effect
            w.Write((byte)1); // root bone
            w.Write7BitEncodedInt(0); // model tag
            // Shared 1: vertex buffer (declaration: Position Vector3 @0, Normal Vector3 @12).
            w.Write7BitEncodedInt(3);
            // Vertex stride of 24 bytes (six floats) and two elements.
            w.Write(24); w.Write(2);
            // Offset, format (2 = Vector3), usage (0 = Position) and usage index.
            w.Write(0); w.Write(2); w.Write(0); w.Write(0);
            // At offset 12, Vector3 with usage 3 = Normal.
            w.Write(12); w.Write(2); w.Write(3); w.Write(0);
            w.Write((uint)(v.Count / 6));
            foreach (float f in v) w.Write(f);
            // Shared 2: index buffer.
            w.Write7BitEncodedInt(4);
            // true marks 16-bit indices, matching the ushort list.
            w.Write(true);
            // Byte count: two bytes per index.
            w.Write(ix.Count * 2);
            foreach (ushort i in ix) w.Write(i);
            // Shared 3: effect.
            w.Write7BitEncodedInt(5);
            if (instancingKey > 0)
            {
                // EffectReader expects the MGFX length followed by its bytes.
                byte[] mgfx = InstancingEffect(instancingKey, r, g, bl);
                w.Write(mgfx.Length);
                w.Write(mgfx);
                // An instanced effect carries no BasicEffect properties, so the body ends here.
                return;
            }
            w.Write(""); // no texture
            foreach (float f in new[] { r, g, bl, 0, 0, 0, .3f, .3f, .3f, 16, 1 }) w.Write(f); // diffuse, emissive, specular, power, alpha
            w.Write(false); // vertex colours
        });
    }

    // ---------------------------------------------------------------- effects (MGFX v10, OpenGL)
    const string Fixup = """
            gl_Position.y = gl_Position.y * posFixup.y;
            gl_Position.xy += posFixup.zw * gl_Position.ww;
            gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
        """;

    // Constant buffers hold matrices transposed (EffectParameter.SetValue), so vec4 i of a Matrix
    // is its column i: dot(v, column) is XNA's row-vector v * M.
    const string InstancingVS = """
        uniform vec4 vs_uniforms_vec4[13];
        uniform vec4 posFixup;
        attribute vec4 vs_v0;
        attribute vec4 vs_v1;
        attribute vec4 vs_v2;
        attribute vec4 vs_v3;
        attribute vec4 vs_v4;
        attribute vec4 vs_v5;
        varying vec4 vFrontColor;
        vec4 mulm(vec4 p, int o)
        {
            return vec4(dot(p, vs_uniforms_vec4[o]), dot(p, vs_uniforms_vec4[o + 1]), dot(p, vs_uniforms_vec4[o + 2]), dot(p, vs_uniforms_vec4[o + 3]));
        }
        void main()
        {
            vec4 p = mulm(vec4(vs_v0.xyz, 1.0), 0);
            p = p.x * vs_v2 + p.y * vs_v3 + p.z * vs_v4 + p.w * vs_v5;
            gl_Position = mulm(mulm(p, 4), 8);
            vFrontColor = vec4(vs_uniforms_vec4[12].rgb * (0.55 + 0.45 * abs(vs_v1.z)), vs_uniforms_vec4[12].a);
        """ + "\n" + Fixup + "\n}\n";

    /// <summary>
    /// Only passes on the colour the vertex shader computed; it is shader 0 of the instancing
    /// effect.
    /// </summary>
    const string ColourPS = """
        varying vec4 vFrontColor;
        void main()
        {
            gl_FragColor = vFrontColor;
        }
        """;

    // Pixel shader only: SpriteBatch's vertex shader stays bound and feeds vFrontColor/vTexCoord0.
    // Shows the texture where the clockwise angle from 12 o'clock is below meterValue * 360 degrees.
    const string GaugePS = """
        uniform vec4 ps_uniforms_vec4[2];
        uniform sampler2D ps_s0;
        varying vec4 vFrontColor;
        varying vec4 vTexCoord0;
        void main()
        {
            vec2 d = vTexCoord0.xy - vec2(0.5);
            float a = atan(d.x, -d.y) / 6.2831853;
            if (a < 0.0) a += 1.0;
            gl_FragColor = a < ps_uniforms_vec4[0].x ? texture2D(ps_s0, vTexCoord0.xy) * ps_uniforms_vec4[1] * vFrontColor : vec4(0.0);
        }
        """;

    /// <summary>
    /// Header, then the caller's body, then the same four-byte tag again.
    /// </summary>
    static byte[] Mgfx(int key, Action<BinaryWriter> body)
    {
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        w.Write("MGFX"u8);
        w.Write((byte)10); // version
        w.Write((byte)0); // profile: OpenGL
        w.Write(key); // effect cache key: must differ between different effects
        body(w);
        w.Write("MGFX"u8);
        return ms.ToArray();
    }

    static void ConstantBuffer(BinaryWriter w, string name, params int[] offsets)
    {
        // Writes one constant buffer, so each effect built here has exactly one.
        w.Write(1);
        w.Write(name);
        // The last offset is the buffer size in bytes. For the instancing effect, 208 bytes = 13
        // vec4s, matching vs_uniforms_vec4[13].
        w.Write((short)(offsets[^1]));
        w.Write(offsets.Length - 1);
        // Parameter i sits at offsets[i]; the indices refer to parameters in the order they are
        // later written.
        for (int i = 0; i < offsets.Length - 1; i++) { w.Write(i); w.Write((ushort)offsets[i]); }
    }

    // attributes: name, VertexElementUsage, usage index.
    static void Shader(BinaryWriter w, bool vertex, string glsl, int textureParameter, int cbuffer, params (string, int, int)[] attributes)
    {
        // Shaders are numbered in the order written, and those numbers are what Technique refers
        // to.
        w.Write(vertex);
        byte[] code = System.Text.Encoding.ASCII.GetBytes(glsl);
        w.Write(code.Length);
        w.Write(code);
        w.Write((byte)(textureParameter < 0 ? 0 : 1));
        if (textureParameter >= 0)
        {
            w.Write((byte)0); w.Write((byte)0); w.Write((byte)0); w.Write(false); // 2D, texture slot 0, sampler slot 0, no state
            // Must match the sampler uniform name in the GLSL.
            w.Write("ps_s0");
            // Index of the effect parameter that supplies the texture; for the gauge this is
            // Texture, parameter 2.
            w.Write((byte)textureParameter);
        }
        w.Write((byte)(cbuffer < 0 ? 0 : 1));
        if (cbuffer >= 0) w.Write((byte)cbuffer);
        w.Write((byte)attributes.Length);
        // Each attribute name must match a GLSL attribute; usage and index bind it to a vertex
        // element.
        foreach (var (name, usage, index) in attributes) { w.Write(name); w.Write((byte)usage); w.Write((byte)index); w.Write((short)0); }
    }

    // class: 0 scalar, 1 vector, 2 matrix, 3 object; type: 3 single, 7 texture2D.
    static void Parameter(BinaryWriter w, int cls, int type, string name, int rows, int columns, params float[] data)
    {
        // Empty semantic and zero annotations.
        w.Write((byte)cls); w.Write((byte)type); w.Write(name); w.Write(""); w.Write(0);
        // Zero array elements and zero struct members. Data then holds rows * columns initial
        // floats, none for the texture object.
        w.Write((byte)rows); w.Write((byte)columns); w.Write(0); w.Write(0);
        foreach (float f in data) w.Write(f);
    }

    static void Technique(BinaryWriter w, string name, int vs, int ps)
    {
        w.Write(1); w.Write(name); w.Write(0);
        // One pass, P0, naming shader indices; -1 leaves that stage unset.
        w.Write(1); w.Write("P0"); w.Write(0); w.Write(vs); w.Write(ps);
        w.Write(false); w.Write(false); w.Write(false); // no blend, depth or rasterizer state
    }

    static byte[] InstancingEffect(int key, float r, float g, float b)
    {
        // Default value for World, View and Projection until the game sets them.
        float[] identity = { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
        return Mgfx(0x1A5C0100 + key, w =>
        {
            // World at 0, View at 64, Projection at 128 and DiffuseColor at 192; in vec4 units
            // these are 0, 4, 8 and 12, the offsets the vertex shader reads.
            ConstantBuffer(w, "vs_uniforms_vec4", 0, 64, 128, 192, 208);
            w.Write(2);
            Shader(w, false, ColourPS, -1, -1);
            // vs_v2..vs_v5 use usage 7 (BlendWeight) with indices 0..3. The shader treats them as
            // the rows of a per-instance matrix applied after World and before View and
            // Projection. The colour is scaled from 0.55 on the sides up to 1 on faces whose
            // normal is along Z.
            Shader(w, true, InstancingVS, -1, 0, ("vs_v0", 0, 0), ("vs_v1", 3, 0), ("vs_v2", 7, 0), ("vs_v3", 7, 1), ("vs_v4", 7, 2), ("vs_v5", 7, 3));
            // Four parameters, indices 0 to 3, matching the buffer offsets above.
            w.Write(4);
            Parameter(w, 2, 3, "World", 4, 4, identity);
            Parameter(w, 2, 3, "View", 4, 4, identity);
            Parameter(w, 2, 3, "Projection", 4, 4, identity);
            Parameter(w, 1, 3, "DiffuseColor", 1, 4, r, g, b, 1);
            // Vertex shader 1 and pixel shader 0, as written above.
            Technique(w, "HardwareInstancing", 1, 0);
        });
    }

    static void Gauge()
    {
        byte[] mgfx = Mgfx(0x1A5C0001, w =>
        {
            // meterValue is read from vec4 0 (.x) and Color from vec4 1, 32 bytes in all.
            ConstantBuffer(w, "ps_uniforms_vec4", 0, 16, 32);
            w.Write(1);
            Shader(w, false, GaugePS, 2, 0);
            w.Write(3);
            // Starts at 0, so nothing shows until the game sets it; at .25 the quarter from 12 to
            // 3 o'clock appears.
            Parameter(w, 0, 3, "meterValue", 1, 1, 0);
            Parameter(w, 1, 3, "Color", 1, 4, 1, 1, 1, 1);
            Parameter(w, 3, 7, "Texture", 0, 0);
            // -1: no vertex shader, so SpriteBatch's stays bound.
            Technique(w, "RotatingGauge", -1, 0);
        });
        Xnb(@"HudAssets\RotatingGauge", new[] { "EffectReader" }, 0, w => { w.Write7BitEncodedInt(1); w.Write(mgfx.Length); w.Write(mgfx); });
    }

    // ---------------------------------------------------------------- audio (16-bit PCM: effects mono 22050 Hz, songs stereo 44100 Hz)
    static byte[] Tone(double seconds, double hz, double amplitude, int rate = 22050, int channels = 1)
    {
        // Whole samples per channel; .2 s at 22050 Hz gives 4410.
        int n = (int)(seconds * rate);
        var pcm = new byte[n * 2 * channels];
        for (int i = 0; i < n; i++)
        {
            // Ramps the volume over the first and last 20 ms; at t = .01 the fade factor is .5.
            double t = i / (double)rate, fade = Math.Min(1, Math.Min(t, seconds - t) / .02);
            short s = (short)(Math.Sin(2 * Math.PI * hz * t) * amplitude * fade * 32767);
            for (int c = 0; c < channels; c++)
            {
                pcm[2 * (i * channels + c)] = (byte)s;
                // Little-endian, low byte first; every channel gets the same sample.
                pcm[2 * (i * channels + c) + 1] = (byte)(s >> 8);
            }
        }
        return pcm;
    }

    static void Audio()
    {
        // Listed in the same order as AudioEngine.SFX. The first entry lives under MenuSystem, the
        // others under Sounds.
        string[] sfx = { @"MenuSystem\Audio\sound75", "menu_confirm", "basic_attack", "hyper_charge", "hyper_fire", "enemy_explosion",
            "destruction_pod_thrown", "destruction_pod_detonate", "destruction_pod_fizzle", "destruction_pod_damage", "special_regen", "charge", "detonation" };
        for (int i = 0; i < sfx.Length; i++)
        {
            // Each step raises the pitch by a factor of 2^(1/6): effect 0 plays 330 Hz, effect 6
            // plays 660 Hz and effect 12 plays 1320 Hz.
            byte[] pcm = Tone(.2, 330 * Math.Pow(2, i / 6.0), .3);
            Xnb(i == 0 ? sfx[i] : @"Sounds\" + sfx[i], new[] { "SoundEffectReader" }, 0, w =>
            {
                w.Write7BitEncodedInt(1);
                w.Write(18); // WAVEFORMATEX: PCM, 1 channel, 22050 Hz, 44100 B/s, block 2, 16 bits, cbSize 0
                // These format values must match Tone's defaults: mono, 22050 Hz, 16-bit.
                w.Write((short)1); w.Write((short)1); w.Write(22050); w.Write(44100); w.Write((short)2); w.Write((short)16); w.Write((short)0);
                w.Write(pcm.Length);
                w.Write(pcm);
                w.Write(0); // loop start
                // Loop length is in samples: the bytes divided by 2 for mono 16-bit, 4410 here.
                w.Write(pcm.Length / 2); // loop length
                // Fixed to Tone's .2 s; both need changing together.
                w.Write(200); // duration, ms
            });
        }
        // These names cover the songs AudioEngine.LoadAudio loads: defeat, levelend, victory,
        // track1 and track4 to track10.
        string[] songs = { "menu", "defeat", "levelend", "victory", "level1", "level2", "level3", "level4",
            "track1", "track4", "track5", "track6", "track7", "track8", "track9", "track10" };
        for (int i = 0; i < songs.Length; i++)
        {
            string asset = @"Music\" + songs[i];
            // Lengths cycle from 20 to 25 seconds.
            int seconds = 20 + i % 6;
            // Raw PCM through oggenc (vorbis-tools); a fixed serial number keeps the output stable.
            // MonoGame streams songs in chunks of 44100 samples: at 44100 Hz stereo a chunk is short.
            var info = new ProcessStartInfo("oggenc") { RedirectStandardInput = true };
            // Quiet, raw input of 16-bit, 2-channel, 44100 Hz samples, quality 0, serial 1, output
            // path, and "-" to read from stdin.
            foreach (string a in new[] { "-Q", "-r", "-B", "16", "-C", "2", "-R", "44100", "-q", "0", "-s", "1", "-o", FilePath(asset, ".ogg"), "-" })
                info.ArgumentList.Add(a);
            using (var p = Process.Start(info))
            {
                // The tone's rate and channel count must agree with the -R and -C arguments above.
                p.StandardInput.BaseStream.Write(Tone(seconds, 110 * Math.Pow(2, i / 8.0), .12, 44100, 2));
                // Closing stdin signals end of input; without it oggenc would keep waiting and
                // WaitForExit would never return.
                p.StandardInput.Close();
                p.WaitForExit();
                if (p.ExitCode != 0) throw new Exception("oggenc failed for " + asset);
            }
            // SongReader is the primary object; Int32Reader reads the duration that follows it.
            Xnb(asset, new[] { "SongReader", "Int32Reader" }, 0, w =>
            {
                w.Write7BitEncodedInt(1);
                w.Write(songs[i] + ".ogg"); // relative to the .xnb
                // 2 selects Int32Reader for the duration in milliseconds, which matches the tone's
                // whole-second length.
                w.Write7BitEncodedInt(2);
                w.Write(seconds * 1000);
            });
        }
    }
}
