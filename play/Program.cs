// The host's part that Unity's scenes, prefabs and editor would do: builds the prefabs and scenes
// in code, sets their serialized fields as a scene file would, feeds typed input, steps frames and
// prints what the game shows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Photon.Animation;
using Photon.Levels;
using Photon.Main;
using Photon.Rendering;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

/// <summary>
/// Boot must run before Run or Show, since both read Controller, the two menus and a camera in the
/// active scene, all of which Boot sets up.
/// </summary>
public static class Program
{
    /// <summary>
    /// Every command advances time in whole frames of this length; for example, wait 1 runs
    /// Math.Round(1 / Frame) = 60 steps.
    /// </summary>
    public const float Frame = 1 / 60f;

    public static LevelController Controller;
    /// <summary>
    /// Menu tells which menu is up from these objects' activeSelf, so they must be the same objects
    /// that the controller's menu fields hold.
    /// </summary>
    static GameObject finishedMenu, failedMenu, deathPrefab;
    static Bullet bulletPrefab;
    static CircleRenderer ringPrefab;
    /// <summary>
    /// Set by Application.quitting, and Main's loop checks it before reading the next line, so the
    /// command that quits still prints its output.
    /// </summary>
    static bool quit;

    // Each level: the gun's charges, then each atom's name, position and levels (energy, forbidden).
    static readonly Dictionary<string, (int charges, (string name, float x, float y, (int, bool)[] levels)[] atoms)> levels = new()
    {
        ["Level1"] = (1, new[] { ("A", 0f, 2f, new[] { (2, false), (3, false) }), ("B", 4f, 2f, new[] { (3, false) }), ("C", -4f, 2f, new[] { (2, false) }) }),
        ["Level2"] = (2, new[] { ("D", -4f, 2f, new[] { (1, false), (1, false) }), ("E", 0f, 2f, new[] { (2, true), (3, false) }), ("F", 4f, 2f, new[] { (3, false) }) }),
    };

    // The menu that shows, then the button's word, and what the button calls.
    static readonly Dictionary<string, Action> buttons = new()
    {
        ["title play"] = () => Controller.LoadFirstLevel(),
        ["title quit"] = () => Controller.Quit(),
        ["finished next"] = () => Controller.LoadNextLevel(),
        ["finished title"] = () => Controller.LoadTitleScene(),
        ["failed retry"] = () => Controller.LoadCurrentIndexedScene(),
        ["failed title"] = () => Controller.LoadTitleScene(),
    };

    /// <summary>
    /// Prints the title state once, then one block of output per input line until input ends or the
    /// game quits.
    /// </summary>
    public static void Main()
    {
        Boot();
        Console.WriteLine(Show());
        string line;
        while (!quit && (line = Console.ReadLine()) != null) Console.WriteLine(Run(line));
    }

    /// <summary>Builds the prefabs and the LevelController, registers the scenes and loads the title.</summary>
    public static void Boot()
    {
        // Marked to survive scene loads. Being a root, Make leaves it inactive, and it is never
        // activated, so the Bullet, Ring and Death templates under it never wake; only their
        // copies run.
        var prefabs = Make("Prefabs", null);
        Object.DontDestroyOnLoad(prefabs);

        var bullet = Make("Bullet", prefabs.transform);
        bulletPrefab = bullet.AddComponent<Bullet>();
        Set(bulletPrefab, "m_SpriteRenderer", bullet.AddComponent<SpriteRenderer>());
        Set(bulletPrefab, "m_AudioSource", bullet.AddComponent<AudioSource>());
        foreach (var clip in new[] { "Hit", "Fire", "Escape" }) Set(bulletPrefab, "m_" + clip + "Clip", new AudioClip { name = clip });

        var ring = Make("Ring", prefabs.transform);
        ringPrefab = ring.AddComponent<CircleRenderer>();
        var line = Make("Line", ring.transform);
        Set(ringPrefab, "line", line.AddComponent<LineRenderer>());
        // Show prints this float for each ring as x1. A copy clones the animator's dictionary of
        // floats, so each ring's value can change on its own.
        line.AddComponent<Animator>().SetFloat("SpeedMultiplier", 1);
        // Listing RectTransform makes the constructor use it in place of the plain Transform.
        var border = Make("LabelBorder", ring.transform, 0, 0, 0, typeof(RectTransform));
        Set(ringPrefab, "labelBorder", border.transform);
        Set(ringPrefab, "levelLabel", border.AddComponent<TextMesh>());
        border.AddComponent<MeshRenderer>();

        deathPrefab = Make("Death", prefabs.transform);
        deathPrefab.AddComponent<Kill>();

        var controller = Make("LevelController", null);
        Controller = controller.AddComponent<LevelController>();
        // Every name here must also be registered with Engine.AddScene below, because
        // SceneManager.LoadScene throws ArgumentException for a name without a builder.
        Set(Controller, "m_SceneList", new List<string> { "Title", "Level1", "Level2" });
        finishedMenu = Make("FinishedMenu", controller.transform);
        failedMenu = Make("FailedMenu", controller.transform);
        Set(Controller, "m_LevelFinishedMenu", finishedMenu);
        Set(Controller, "m_LevelFailedMenu", failedMenu);
        // Both menus are hidden before the controller is activated, so they start hidden when it
        // wakes.
        finishedMenu.SetActive(false);
        failedMenu.SetActive(false);
        controller.SetActive(true);

        // Show reads Camera.main.transform, so each scene, the title included, builds a camera;
        // without one Show would throw NullReferenceException.
        Engine.AddScene("Title", () => Make("Camera", null, 0, 0, -10, typeof(Camera)).SetActive(true));
        // A C# foreach variable is new for each pass, so each lambda builds its own level's atoms.
        foreach (var level in levels) Engine.AddScene(level.Key, () => BuildLevel(level.Value.charges, level.Value.atoms));
        Application.quitting += () => quit = true;
        // LoadScene only records the name, and the Step carries the load out at the end of the
        // frame, so the title exists before Main first calls Show.
        SceneManager.LoadScene("Title");
        Engine.Step(Frame);
    }

    static void BuildLevel(int charges, (string name, float x, float y, (int, bool)[] levels)[] atoms)
    {
        var camera = Make("Camera", null, 0, 0, -10, typeof(Camera), typeof(ScreenShake));

        // The gun sits at (0, -4), below the atoms, which these levels place at y = 2.
        var gun = Make("Gun", null, 0, -4);
        var ammo = gun.AddComponent<AmmoHolder>();
        var gunScript = gun.AddComponent<Gun>();
        Set(gunScript, "m_Charges", charges);
        Set(gunScript, "m_Barrel", Make("Barrel", gun.transform).transform);
        Set(gunScript, "m_BulletPrefab", bulletPrefab);
        // Make sets localPosition after parenting, so the area sits at (-3, -4.5) in world space.
        var area = Make("BulletArea", gun.transform, -3, -0.5f);
        var dot = Make("AmmoDot", area.transform, 0, 0, 0, typeof(Animator));
        // The dot is kept inactive; it is the template that AmmoHolder receives as
        // bulletObjTemplate.
        dot.SetActive(false);
        Set(ammo, "bulletObjTemplate", dot.AddComponent<SpriteRenderer>());
        Set(ammo, "bulletObjList", new List<SpriteRenderer>());
        Set(ammo, "bulletArea", area.transform);

        // Make left each root inactive, so all of them are collected and woken together at the
        // end, after every field of every atom has been set.
        var roots = new List<GameObject> { camera, gun };
        foreach (var (name, x, y, energies) in atoms)
        {
            var go = Make(name, null, x, y);
            roots.Add(go);
            var atom = go.AddComponent<Atom>();
            // With radius 1, a click less than one unit from the centre hits the atom; for
            // example, click 0.5 2 hits atom A at (0, 2).
            go.AddComponent<CircleCollider2D>().radius = 1;
            var inner = Make("InnerCircle", go.transform, 0, 0, 0, typeof(LineRenderer));
            Set(atom, "m_InnerCircle", inner.AddComponent<SolidCircleRenderer>());
            var electron = Make("Electron", go.transform).AddComponent<Electron>();
            var label = Make("Label", electron.transform, 0, 0, 0, typeof(MeshRenderer));
            // lable is the field's own spelling. Because the label starts hidden, Show prints -
            // for it until it is shown.
            Set(electron, "lable", label.AddComponent<TextMesh>());
            Set(electron, "m_Positve", new Color(0, 1, 0));
            Set(electron, "m_Negative", new Color(1, 0.5f, 0));
            label.SetActive(false);
            Set(atom, "m_Electron", electron);
            Set(atom, "m_LevelCircle", ringPrefab);
            Set(atom, "m_BulletPrefab", bulletPrefab);
            Set(atom, "m_Death", deathPrefab);
            Set(atom, "m_ElectronAnimation", AnimationCurve.EaseInOut(0, 0, 1, 1));
            Set(atom, "m_ElectronAnimationTime", 0.5f);
            // Each (energy, forbidden) pair becomes an EnergyLevel in the same order; in Level2,
            // atom E gets energy 2 forbidden, then energy 3 allowed.
            Set(atom, "m_EnergyLevels", energies.Select(e =>
            {
                var level = new EnergyLevel();
                Set(level, "m_Energy", e.Item1);
                Set(level, "m_Forbidden", e.Item2);
                return level;
            }).ToList());
        }
        roots.ForEach(r => r.SetActive(true));
    }

    /// <summary>
    /// A root object starts inactive, so that nothing wakes before its fields are set; a child
    /// follows its parent. The components given here have no fields to set.
    /// </summary>
    static GameObject Make(string name, Transform parent, float x = 0, float y = 0, float z = 0, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent == null) go.SetActive(false);
        else go.transform.parent = parent;
        // This is set after parenting, so x, y and z are relative to the parent for a child and
        // are world coordinates for a root.
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>
    /// GetField on the runtime type with these flags does not find private fields declared in a
    /// base class. A name that matches nothing gives null, and Set or Get then throws
    /// NullReferenceException.
    /// </summary>
    static FieldInfo Field(object target, string field) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

    static void Set(object target, string field, object value) => Field(target, field).SetValue(target, value);

    /// <summary>Reads a serialized field, as the editor's inspector would show it.</summary>
    public static T Get<T>(object target, string field) => (T)Field(target, field).GetValue(target);

    /// <summary>The atom's energy-level rings, innermost first.</summary>
    public static CircleRenderer[] Rings(Atom atom) => Enumerable.Range(0, atom.transform.childCount)
        .Select(i => atom.transform.GetChild(i).GetComponent<CircleRenderer>()).Where(r => r != null).ToArray();

    /// <summary>Runs one command, at least one frame of it, and returns what the game then shows.</summary>
    public static string Run(string line)
    {
        // Empty entries are dropped, so repeated spaces between words do no harm.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float x = 0, y = 0;
        // Invariant culture makes 0.5 parse the same way whatever the machine's culture.
        bool Number(int i, out float value) => float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        switch (words)
        {
            // Coordinates are given in world units. The camera's position is subtracted because
            // the camera's ScreenToWorldPoint adds it back, which keeps clicks on target even
            // while the camera is shaken.
            case ["click", _, _] when Number(1, out x) && Number(2, out y):
                var camera = Camera.main.transform.position;
                Engine.Click(new Vector3(x - camera.x, y - camera.y, 0));
                Engine.Step(Frame);
                break;
            // Enum.Parse ignores case, so q gives KeyCode.Q.
            case ["key", "q" or "w" or "e"]:
                Engine.Press(Enum.Parse<KeyCode>(words[1], true));
                Engine.Step(Frame);
                break;
            // The pattern matches a one-character word. For shift 3, LeftShift is held for a
            // single frame while Alpha3 goes down, then released.
            case ["shift", [var digit]] when char.IsDigit(digit):
                Engine.Hold(KeyCode.LeftShift, true);
                Engine.Press(KeyCode.Alpha0 + (digit - '0'));
                Engine.Step(Frame);
                Engine.Hold(KeyCode.LeftShift, false);
                break;
            case ["wait", _] when Number(1, out var seconds):
                // The count is at least one frame; wait 0.5 gives 30 frames, while wait 0 or a
                // negative value gives 1.
                for (int i = Math.Max(1, (int)Math.Round(seconds / Frame)); i > 0; i--) Engine.Step(Frame);
                break;
            // A word counts as a command if any menu has a button with that name; it then acts
            // only when the menu shown has it. For example, retry on the title returns the message
            // without stepping a frame.
            case [var word] when buttons.Keys.Any(k => k.EndsWith(" " + word)):
                if (!buttons.TryGetValue(Menu() + " " + word, out var press)) return "the " + word + " button is not shown";
                press();
                Engine.Step(Frame);
                break;
            default:
                return "not a command: " + line;
        }
        return Show();
    }

    /// <summary>
    /// The title scene reports title whatever the menus' state; otherwise the finished menu is
    /// checked before the failed one.
    /// </summary>
    static string Menu() =>
        SceneManager.GetActiveScene().name == "Title" ? "title" : finishedMenu.activeSelf ? "finished" : failedMenu.activeSelf ? "failed" : "none";

    /// <summary>What the game shows, in a few plain lines.</summary>
    public static string Show()
    {
        var text = new StringBuilder();
        var roots = SceneManager.GetActiveScene().GetRootGameObjects();
        text.AppendLine(string.Format(CultureInfo.InvariantCulture, "time {0:F2}  scene {1}  menu {2}  gun active {3}  atoms {4}  bullets {5}  camera {6}",
            Time.time, SceneManager.GetActiveScene().name, Menu(), LevelStates.GunActive, LevelStates.ActiveAtoms, LevelStates.ActiveBullets, Camera.main.transform.position));
        foreach (var gun in roots.Select(r => r.GetComponent<Gun>()).Where(g => g != null))
        {
            // The barrel's angle comes from its right vector; a barrel pointing straight up prints
            // 90.0.
            var barrel = Get<Transform>(gun, "m_Barrel").right;
            text.AppendLine(string.Format(CultureInfo.InvariantCulture, "ammo {0}  barrel {1:F1}",
                Get<IList>(gun.GetComponent<AmmoHolder>(), "bulletObjList").Count, Mathf.Atan2(barrel.y, barrel.x) * Mathf.Rad2Deg));
        }
        text.AppendLine("objects: " + string.Join(", ", roots.Select(r => r.name)));
        foreach (var atom in roots.Select(r => r.GetComponent<Atom>()).Where(a => a != null))
        {
            var electron = Get<Electron>(atom, "m_Electron");
            var label = Get<TextMesh>(electron, "lable");
            // Each ring shows as its label text, line colour and animator speed, for example 2
            // white x1.
            var rings = Rings(atom)
                .Select(r => (label: Get<TextMesh>(r, "levelLabel").text, line: Get<LineRenderer>(r, "line")))
                .Select(r => string.Format(CultureInfo.InvariantCulture, "{0} {1} x{2}", r.label,
                    ColorName(r.line.materials[0].color), r.line.GetComponent<Animator>().GetFloat("SpeedMultiplier")));
            text.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}  electron {3:F2} {4}  rings: {5}", atom.name, (Vector2)atom.transform.position,
                atom.State, electron.ElectronRadius, label.gameObject.activeSelf ? label.text : "-", string.Join(", ", rings)));
        }
        // TrimEnd drops the newline that the last AppendLine left.
        return text.ToString().TrimEnd();
    }

    /// <summary>
    /// The comparison is exact equality, so a colour that differs only slightly from white falls
    /// through to its full ToString text.
    /// </summary>
    static string ColorName(Color c) => c == Color.white ? "white" : c == Color.red ? "red" : c.ToString();
}
