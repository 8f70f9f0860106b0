// The scenes the game loads, built in code: the root components of each scene and, generated from
// their field types, whatever their serialized fields refer to; a few tables say what types cannot.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using OneP.InfinityScrollView;

public static class Scenes
{
    /// <summary>
    /// Must list the same names RegisterAll registers; the "load" command accepts only these.
    /// </summary>
    public static readonly string[] Names = { "Splash", "GameUIIntro", "GameUIFirstSong", "GameUIScene",
        "PlayScene_PlayMode", "PlayScene_ChallengeMode", "PlayScene_BattleMode", "TPlaylistScene" };

    public static void RegisterAll()
    {
        Host.RegisterScene("Splash", BuildSplash);
        Host.RegisterScene("GameUIIntro", BuildIntro);
        Host.RegisterScene("GameUIFirstSong", BuildFirstSong);
        Host.RegisterScene("GameUIScene", BuildMenu);
        // The three play scenes differ only in the Playfield subtype built.
        Host.RegisterScene("PlayScene_PlayMode", () => BuildPlay(typeof(Playfield_PlayMode)));
        Host.RegisterScene("PlayScene_ChallengeMode", () => BuildPlay(typeof(Playfield_ChallengeMode)));
        Host.RegisterScene("PlayScene_BattleMode", () => BuildPlay(typeof(Playfield_BattleMode)));
        Host.RegisterScene("TPlaylistScene", BuildPlaylist);
    }

    public static void BuildSplash() { Place(Root(typeof(Splash)), EventSystemRoot()); }
    public static void BuildIntro() { Place(Root(typeof(GameUIIntro)), EventSystemRoot()); }
    public static void BuildFirstSong() { Place(Root(typeof(GameUIFirstSong)), EventSystemRoot()); }
    /// <summary>
    /// Menu and playlist scenes add a DialogManager root next to their main one.
    /// </summary>
    public static void BuildMenu() { Place(Root(typeof(GameUI)), Root(typeof(DialogManager)), EventSystemRoot()); }
    public static void BuildPlaylist() { Place(Root(typeof(TPlaylistMenu)), Root(typeof(DialogManager)), EventSystemRoot()); }

    public static void BuildPlay(Type playfield)
    {
        var background = Root(typeof(Background));
        var field = Root(playfield);
        var effects = Root(typeof(GameEffect));
        // Runs after the effects root is fully built, so every Graphic that Build created under it
        // is covered.
        NoRaycast(effects.transform);
        // A bare root with no component: Root skips Build when the type is null.
        var layer = Root(null, "FR Layer");
        // The root name, not the type, is the Extras key here, which is how "Game Camera" gets a
        // Camera.
        var camera = Root(typeof(MouseBumpCamera), "Game Camera");
        Place(background, field, effects, layer, camera, Root(typeof(DialogManager)), EventSystemRoot());
    }

    // ---- What the field types cannot tell ----

    // Fields the code passes to Instantiate: prefabs kept outside the scene.
    static readonly HashSet<string> Prefabs = new HashSet<string> { "PopupPromotePrototype", "PlayerPanel", "LanguagePanel",
        "ShopLifePanel", "ShopMusicPanel", "ShopDiamondPanel", "LevelPanel", "LevelUpPanel", "OLRoomPanel", "BumpEffect",
        "GoldenEffects", "GiftEffectModel", "ItemPrototype", "GameUIPromotionModel", "GameUIVideoWatchModel",
        "GameUIAwardTodayModel", "GameUIRateUsModel", "GameUIFBLogin", "GameUIFBInvite", "GameUIAlbumSlotModel",
        "GameUIUnlockAllModel", "LevelSlot", "StarModel", "PrototypeObject", "StarEffectModel", "ShortTileModel",
        "LongTileModel", "DoubleTileModel", "RedTileModel", "StartTileModel", "GiftTileModel", "RestTileModel",
        "ParaBreakModel", "SongBreakModel", "BreakFunctionModel", "LosePanel", "WinPanel", "ChallengeGameOverPanel",
        "GameOverPanel", "PrototypeNode_Score", "PrototypeNode_Songbreak", "PrototypeNode_Parabreak",
        "PrototypeNode_GScore", "PlayPanel", "DialogPopupPrototype", "InfinityScrollView.itemPrefab" };

    // The concrete component behind a field of a base type (or of RectTransform/GameObject).
    static readonly Dictionary<string, Type> Concrete = new Dictionary<string, Type> {
        { "ShortTileModel", typeof(PianoSoundTileShort) }, { "LongTileModel", typeof(PianoSoundTileLong) },
        { "DoubleTileModel", typeof(PianoSoundTileDouble) }, { "RedTileModel", typeof(PianoRedTile) },
        { "StartTileModel", typeof(PianoStartTile) }, { "GiftTileModel", typeof(PianoGiftTile) },
        { "RestTileModel", typeof(PianoRestTile) }, { "ParaBreakModel", typeof(BreakPara) },
        { "SongBreakModel", typeof(BreakSong) }, { "BreakFunctionModel", typeof(BreakFunction) },
        { "PopupPromotePrototype", typeof(PromotionPopup) }, { "PrototypeObject", typeof(ParticleSystem) },
        { "GameUIMusic.ScrollView", typeof(GameUIMusicItem) }, { "TPlaylistMenu.ScrollView", typeof(TPlaylistItem) },
        { "ElementFacebookLogin", typeof(GameUIFBLogin) }, { "ElementFacebookInvite", typeof(GameUIFBInvite) } };

    // Extra components ("+Type"; "~Image": a transparent raycast target) and named children ("Name" or
    // "Name:Type"), by type or by "Type.Field". Sound and gift tiles catch touches on their padding too.
    static readonly Dictionary<string, string> Extras = new Dictionary<string, string> {
        { "Button", "+Image" }, { "NMultiLanguageUIText", "+Text" }, { "InfinityScrollView", "+ScrollRect" },
        { "ParticleSystem", "+ParticleAutoDestroyer" }, { "DialogPopup", "+Image Title:Text Cancel:Text Submit:Text" },
        { "GameUIShop", "+Image +AnimateContentPopup Content" }, { "GameUILevel", "+Image +AnimateContentPopup Content" },
        { "GameUILevelUp", "+Image +AnimateContentPopup Content" }, { "GameUIOLRoom", "+Image +AnimateContentPopup Content" },
        { "SongPlayerPanel", "+Image +AnimateContentPopup Content" }, { "GameUILanguagePanel", "+Image +AnimateContentPopup Content" },
        { "BattleLoseOverPanel", "+Image Image:Image Receive:Image" }, { "BattleWinOverPanel", "+Image" },
        { "GiftEffect", "+Image" }, { "LevelStarEffect", "+Image" }, { "ImageCacher", "+Image" }, { "LongTileStar", "+Image" },
        { "TSongNode", "+Image" }, { "PianoRedTile", "+Image" }, { "PianoRestTile", "+Image" }, { "PianoStartTile", "+Image Text:Text" },
        { "PianoSoundTileShort", "~Image CoreImg:Image" }, { "PianoSoundTileLong", "~Image CoreImg:Image" },
        { "PianoSoundTileDouble", "~Image CoreImg:Image" }, { "PianoGiftTile", "~Image CoreImg:Image CoreItem:Image" },
        { "TouchArea", "~Image" },
        { "GameUIAlbumSlot", "+GameUITransformFixLastItem AlbumSlot" }, { "GameUIAlbumSlot.ChildContainer", "+GameUITransformFixLastItem" },
        { "GameUIHome.ScrollContent", "+GameUITransformFixLastItem" }, { "GameUILevel.ScrollContent", "+GameUITransformFixLastItem" },
        { "GameUILevelUp.ScrollContent", "+GameUITransformFixLastItem" }, { "GameUISetting.ScrollContent", "+GameUITransformFixLastItem" },
        { "GameUISetting.ElementRemoveAd", "+GameUIFollowItem" }, { "GameUISetting.ElementVipService", "+GameUIFollowItem" },
        { "GameUISetting.ElementFacebookLogin", "+GameUIFollowItem" }, { "GameUISetting.ElementFacebookLogout", "+GameUIFollowItem" },
        { "GameUISetting.ElementFacebookInvite", "+GameUIFollowItem" }, { "GameUISetting.ElementPromotion", "+GameUIFollowItem" },
        { "GameUIHome.TopLastPlayButton", "Text:Text" }, { "GameUIHome.BotLastPlayButton", "Text:Text" },
        { "GameUIHome.CDMain", "+GameUIRotatingObj" }, { "OverPanel.Stars", "Core:Image" },
        { "Background.BG", "+SpriteRenderer" }, { "BackgroundSwitcher", "+SpriteRenderer" },
        { "GameUI", "TopTab:GameUITopTab BottomTab:GameUIBottomTab" }, { "GameUIMusic", "Tabs:GameUIMusicTab" },
        { "GameUIMusicTab.Buttons", "+GameUIPianoSoundButton" }, { "Game Camera", "+Camera" } };

    // Keys of the texts whose key the code never sets (null: a NMultiLanguageUIText the code keys itself).
    static readonly Dictionary<string, string> Keys = new Dictionary<string, string> {
        { "GameUIHall.BeginnerWorldText", "Beginner World" }, { "GameUIHall.BeginnerYourText", "Beginner Your" },
        { "GameUIHall.SkilledWorldText", "Skilled World" }, { "GameUIHall.SkilledYourText", "Skilled Your" },
        { "GameUIHall.MasterWorldText", "Master World" }, { "GameUIHall.MasterYourText", "Master Your" },
        { "GameUIHall.OLTips", "OL Tips" }, { "GameUIHall.OLWanring", "OL Warning" },
        { "GameUIHall.BeginnerWarning", "Beginner Warning" }, { "GameUIHall.SkillerWarning", "Skilled Warning" },
        { "GameUIHall.MasterWarning", "Master Warning" }, { "GameUIMusicItem.LevelRequired", "Level Required" },
        { "GameUIOLRoom.WaitingText", "Room Waiting" }, { "OverPanel.BestScore", "Best Score" },
        { "Playfield_BattleMode.GoText", "Battle Go" }, { "GameUIAlbumSlot.SongCount", "Song Count" },
        { "ChallengeOverPanel.NewBest", null }, { "GameUIAlbumSlot.SongName", null }, { "GameUIAlbumSlot.SongDetail", null } };

    // Children that sit under another field's object of the same component.
    static readonly Dictionary<string, string> Parents = new Dictionary<string, string> {
        { "GameUISetting.FirstElementStick", "ScrollContent" }, { "GameUISetting.ElementRemoveAd", "ScrollContent" },
        { "GameUISetting.ElementVipService", "ScrollContent" }, { "GameUISetting.ElementFacebookLogin", "ScrollContent" },
        { "GameUISetting.ElementFacebookLogout", "ScrollContent" }, { "GameUISetting.ElementFacebookInvite", "ScrollContent" },
        { "GameUISetting.ElementPromotion", "ScrollContent" }, { "GameUIHome.FirstElementStick", "ScrollContent" },
        { "GameUIHome.ScrollContent", "ScrollRect" }, { "GameUILevel.FirstElementStick", "ScrollContent" },
        { "GameUILevelUp.FirstElementStick", "ScrollContent" }, { "Playfield_PlayMode.StartSpace", "NodeContainer" },
        { "Playfield_ChallengeMode.StartSpace", "NodeContainer" }, { "Playfield_BattleMode.StartSpace", "NodeContainer" },
        { "TPlaylistMenu.ScrollView", "MenuPanel" }, { "GameUIMusicItem.BuyType", "BuyButton" }, { "GameUIMusicItem.BuyPrice", "BuyButton" } };

    // Element counts of arrays and lists (arrays default to 2, lists to none).
    static readonly Dictionary<string, int> Counts = new Dictionary<string, int> {
        { "GameUIFirstSong.Items_01", 3 }, { "GameUIBottomTab.SubEffects", 4 }, { "GameUIMusicItem.Stars", 3 },
        { "GameUIMusicTab.Buttons", 3 }, { "GameUIOLRoom.Slots", Constant.ONLINE_MAX_USERS }, { "OverPanel.Stars", 3 },
        { "OLBar.Bars", Constant.ONLINE_MAX_USERS }, { "BattleWinOverPanel.Slots", Constant.ONLINE_MAX_USERS },
        { "BackgroundSwitcher.BackgroundSprites", 3 } };

    // Size and position (w, h, x, y) by type or "Type.Field"; the rest is 200 x 60 at the parent's centre.
    static readonly Dictionary<string, float[]> Layout = new Dictionary<string, float[]> {
        { "PianoSoundTileShort", new float[] { 160, 240 } }, { "PianoSoundTileLong", new float[] { 160, 240 } },
        { "PianoSoundTileDouble", new float[] { 160, 240 } }, { "PianoGiftTile", new float[] { 160, 240 } },
        { "PianoStartTile", new float[] { 160, 240 } }, { "PianoRedTile", new float[] { 160, 240 } },
        { "PianoRestTile", new float[] { 640, 240 } }, { "CoreImg", new float[] { 160, 240 } },
        { "GameUITopTab", new float[] { 720, 120, 0, 580 } }, { "GameUIBottomTab", new float[] { 720, 120, 0, -580 } },
        { "StartSpace", new float[] { 720, 200, 0, -540 } }, { "GameEffect.TopLabel", new float[] { 300, 100, 0, 540 } },
        { "GameEffect.LevelEffectFunc", new float[] { 300, 100, 0, 440 } }, { "GameUIMusicItem", new float[] { 720, 120 } },
        { "TPlaylistItem", new float[] { 720, 100 } }, { "GameUIPromotion", new float[] { 680, 160 } },
        { "GameUIVideoWatch", new float[] { 680, 160 } }, { "GameUIAwardToday", new float[] { 680, 160 } },
        { "GameUIRateUs", new float[] { 680, 160 } }, { "GameUIFBLogin", new float[] { 680, 160 } },
        { "GameUIFBInvite", new float[] { 680, 160 } }, { "GameUIVipService", new float[] { 680, 160 } },
        { "GameUIAlbumSlot", new float[] { 680, 160 } }, { "AlbumSlot", new float[] { 680, 160 } },
        { "ExpBarCoreImage", new float[] { 4, 20 } } };
    /// <summary>
    /// Matched by type name or field name in Layouted, only when Layout has no entry; these get 720
    /// x 1280 at the centre.
    /// </summary>
    static readonly HashSet<string> FullScreen = new HashSet<string> { "GameUIHome", "GameUIMusic", "GameUISetting",
        "GameUIHall", "GameUIShop", "GameUILevel", "GameUILevelUp", "GameUIOLRoom", "SongPlayerPanel", "GameUILanguagePanel",
        "OverPanel", "ChallengeOverPanel", "BattleLoseOverPanel", "BattleWinOverPanel", "DialogPopup", "PromotionPopup",
        "TPlayPanel", "Content", "NodeContainer", "PopupContainer", "MenuPanel", "ScrollView", "ScrollRect", "ScrollContent", "TouchArea" };

    /// <summary>
    /// Keyed by "Type.Field"; Make deactivates such an object after building and filling it.
    /// </summary>
    static readonly HashSet<string> Inactive = new HashSet<string> { "TSongNode_GScore.SubnodePrototype" };
    // Objects whose named children start at scale 0, for the code to grow.
    static readonly HashSet<string> Shrunk = new HashSet<string> { "OverPanel.Stars" };

    // ---- The generator ----

    static Texture2D BlankTexture;

    /// <summary>
    /// Roots go to the host in argument order.
    /// </summary>
    static void Place(params GameObject[] roots)
    {
        foreach (var root in roots)
            Host.Place(root);
    }

    // The effect layer above the playfield lets touches through to the tiles and the touch area.
    static void NoRaycast(Transform t)
    {
        // Only the object's own Graphic is switched off; the recursion covers every child, active
        // or not.
        var graphic = t.GetComponent<Graphic>();
        if (graphic != null)
            graphic.raycastTarget = false;
        foreach (Transform child in t)
            NoRaycast(child);
    }

    /// <summary>
    /// EventSystem lives in a UnityEngine namespace, so Build adds it without filling fields; Click
    /// refuses to act without one.
    /// </summary>
    static GameObject EventSystemRoot() { return Root(typeof(EventSystem), "EventSystem"); }

    /// <summary>
    /// A full-screen root kept outside the scene until placed, carrying the given component (built).
    /// </summary>
    static GameObject Root(Type type, string name = null)
    {
        // With a null type a name must be given. The root is sized to the 720 x 1280 reference
        // screen.
        var go = Host.CreatePrefab(name ?? type.Name);
        Size(go, 720, 1280, 0, 0);
        // The touch area is added before Build, so it is the first child. Tiles built later are
        // later siblings, drawn above it and hit first by UI raycasts.
        if (type != null && typeof(Playfield).IsAssignableFrom(type))
            TouchArea(go);
        // The key is the root's name, which for most roots is the type name.
        if (type != null)
            Build(go, type, name ?? type.Name);
        return go;
    }

    /// <summary>
    /// The raycast target behind the tiles: a PointerDown on it goes to Playfield.OnPointerDown.
    /// </summary>
    static void TouchArea(GameObject playfield)
    {
        var area = Child(playfield.transform, "TouchArea");
        Size(area, 720, 1280, 0, 0);
        // The "TouchArea" Extras entry gives it a transparent Image, the raycast target that
        // receives the PointerDown.
        AddExtras(area, "TouchArea");
        var trigger = area.AddComponent<EventTrigger>();
        var entry = new EventTrigger.Entry { eventID = EventTriggerType.PointerDown };
        // The Playfield singleton is resolved when the event fires, not when the scene is built.
        entry.callback.AddListener(data => SingletonMono<Playfield>.Instance.OnPointerDown(data));
        trigger.triggers.Add(entry);
    }

    static GameObject Child(Transform parent, string name)
    {
        var go = new GameObject(name);
        // false keeps the local position and scale as given instead of preserving world placement.
        go.transform.SetParent(parent, false);
        return go;
    }

    static void Size(GameObject go, float w, float h, float x, float y)
    {
        var rt = go.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(w, h);
        rt.anchoredPosition = new Vector2(x, y);
    }

    static void Layouted(GameObject go, Type type, string key, string fieldName)
    {
        float[] l;
        // Lookup order is the exact "Type.Field" key, then the type name, then the field name.
        // GameEffect.TopLabel matches its key: 300 x 100 at (0,540). Two-number entries sit at the
        // parent's centre. A ShortTileModel field is laid out by its concrete type
        // PianoSoundTileShort: 160 x 240.
        if (Layout.TryGetValue(key, out l) || Layout.TryGetValue(type.Name, out l) || Layout.TryGetValue(fieldName, out l))
            Size(go, l[0], l[1], l.Length > 2 ? l[2] : 0, l.Length > 2 ? l[3] : 0);
        else if (FullScreen.Contains(type.Name) || FullScreen.Contains(fieldName) || typeof(Playfield).IsAssignableFrom(type))
            Size(go, 720, 1280, 0, 0);
        else
            Size(go, 200, 60, 0, 0);
    }

    static Component Get(GameObject go, Type type)
    {
        // Any Transform type, RectTransform included, is answered with the object's transform,
        // since it is never added as a component.
        if (typeof(Transform).IsAssignableFrom(type))
            return go.transform;
        // Calls the generic GetComponent<T> through reflection for a Type known only at run time;
        // a base type also finds a derived component.
        return (Component)typeof(GameObject).GetMethods().First(m => m.Name == "GetComponent" && m.IsGenericMethod && m.GetParameters().Length == 0)
            .MakeGenericMethod(type).Invoke(go, null);
    }

    static Type FindType(string name)
    {
        // Game types are searched before UnityEngine types, and the first Component with that
        // simple name wins; an unknown name throws.
        return typeof(Playfield).Assembly.GetTypes().Concat(typeof(GameObject).Assembly.GetTypes())
            .First(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
    }

    /// <summary>
    /// Puts the component (with its extras and named children) on the object and fills its fields.
    /// key is "Type.Field" of the field this object was made for.
    /// </summary>
    static Component Build(GameObject go, Type type, string key)
    {
        var names = new List<string>();
        // Extras are applied for the type, each base type up the chain, and the field key, once
        // each and in that order. All of them, including named children, exist before the main
        // component is added and filled.
        for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            names.Add(t.Name);
        names.Add(key);
        foreach (var n in names.Distinct())
            AddExtras(go, n);
        // Get first, so a component already added as an extra is reused instead of added twice.
        var c = Get(go, type) ?? go.AddComponent(type);
        string preset;
        // A Keys hit puts an NMultiLanguageUIText on the object whatever the field type, and sets
        // its Key, which may be null. A field of type NMultiLanguageUIText without an entry gets
        // Key null. GameUIHall.OLTips gets "OL Tips".
        if (Keys.TryGetValue(key, out preset) || type == typeof(NMultiLanguageUIText))
            (go.GetComponent<NMultiLanguageUIText>() ?? go.AddComponent<NMultiLanguageUIText>()).Key = preset;
        // Types without a namespace, and game namespaces such as OneP.InfinityScrollView, are
        // filled; UnityEngine components keep their own fields.
        if (type.Namespace == null || !type.Namespace.StartsWith("UnityEngine"))
            Fill(c, key);
        return c;
    }

    static void AddExtras(GameObject go, string key)
    {
        string spec;
        if (!Extras.TryGetValue(key, out spec))
            return;
        foreach (var token in spec.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
        {
            // "+" and "~" add a component only when none is present; added stays null otherwise.
            if (token[0] == '+' || token[0] == '~')
            {
                var t = FindType(token.Substring(1));
                var added = Get(go, t) == null ? go.AddComponent(t) : null;
                if (added is SpriteRenderer renderer)
                    renderer.sprite = Blank(go.name);
                if (token[0] == '~')
                    ((Image)added).color = new Color(1, 1, 1, 0);
                continue;
            }
            // A child token is "Name" or "Name:Type". The child's key is the owner object's name,
            // not its type, plus the child name: a root named GameUI builds "TopTab" under the key
            // "GameUI.TopTab".
            var parts = token.Split(':');
            var child = Child(go.transform, parts[0]);
            // A child with no type is a bare RectTransform. "Content" is in FullScreen by name, so
            // it gets 720 x 1280, and Make then puts later field objects under it.
            var type = parts.Length > 1 ? FindType(parts[1]) : typeof(RectTransform);
            Layouted(child, type, "", parts[0]);
            // Keyed by the key passed in. Each of the 3 OverPanel.Stars elements is built under
            // that key, so each element's "Core" child starts at scale 0.
            if (Shrunk.Contains(key))
                child.transform.localScale = Vector3.zero;
            if (parts.Length > 1)
                Build(child, type, go.name + "." + parts[0]);
        }
    }

    static IEnumerable<FieldInfo> SerializedFields(Type type)
    {
        var fields = new List<FieldInfo>();
        // Walks up to MonoBehaviour and inserts base fields first, so base-class fields come
        // before derived ones. Only public instance fields without NonSerialized are taken.
        for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            fields.InsertRange(0, t.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(f => !f.IsDefined(typeof(NonSerializedAttribute))));
        return fields;
    }

    static void Fill(Component c, string ownerKey)
    {
        var fields = SerializedFields(c.GetType()).ToList();
        // Names of the fields that other fields of this component name in Parents; those fields
        // are made first.
        var parents = fields.Select(f => Parents.TryGetValue(Key(f), out var p) ? p : null).Where(p => p != null).ToList();
        // Fields other fields sit under come first; the popup container last, so popups lie on top.
        foreach (var f in fields.OrderBy(f => parents.Contains(f.Name) ? 0 : f.Name == "PopupContainer" ? 2 : 1))
        {
            var ft = f.FieldType;
            // Arrays and List<T> are filled element by element; other collection types are not,
            // since Makeable rejects them.
            var elem = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
            if (elem != null && Makeable(elem))
            {
                int n;
                // GameUIMusicItem.Stars gets 3 elements named "Stars[0]" to "Stars[2]". Without an
                // entry an array gets 2 elements and a list stays empty.
                if (!Counts.TryGetValue(Key(f), out n))
                    n = ft.IsArray ? 2 : 0;
                // A new array or list always replaces the field's value.
                IList list = ft.IsArray ? (IList)Array.CreateInstance(elem, n) : (IList)Activator.CreateInstance(ft);
                for (int i = 0; i < n; i++)
                {
                    if (ft.IsArray) list[i] = Make(c, f, elem, i, ownerKey);
                    else list.Add(Make(c, f, elem, i, ownerKey));
                }
                f.SetValue(c, list);
            }
            else if (Makeable(ft) && f.GetValue(c) as UnityEngine.Object == null)
                f.SetValue(c, Make(c, f, ft, -1, ownerKey));
        }
    }

    static Sprite Blank(string name)
    {
        // One 1x1 texture, created on first use, backs every blank sprite.
        BlankTexture = BlankTexture ?? new Texture2D(1, 1);
        var sprite = Sprite.Create(BlankTexture, new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    /// <summary>
    /// Uses the declaring type, so an inherited field keeps its base class name, as in
    /// "OverPanel.Stars". That is why the tables use base names.
    /// </summary>
    static string Key(FieldInfo f) { return f.DeclaringType.Name + "." + f.Name; }

    /// <summary>
    /// Only Sprite, GameObject and Component fields are generated; other fields keep their values.
    /// </summary>
    static bool Makeable(Type t) { return t == typeof(Sprite) || t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t); }

    static object Make(Component owner, FieldInfo f, Type type, int index, string ownerKey)
    {
        string name = f.Name + (index >= 0 ? "[" + index + "]" : "");
        if (type == typeof(Sprite))
            return Blank(name);
        string key = Key(f);
        Type concrete;
        // The concrete type comes from the field name. For an InfinityScrollView it can also come
        // from the owner's key, so "GameUIMusic.ScrollView" gets GameUIMusicItem items. Otherwise
        // the declared type is used.
        if (!Concrete.TryGetValue(f.Name, out concrete) && !(owner is InfinityScrollView && Concrete.TryGetValue(ownerKey, out concrete)))
            concrete = type;
        GameObject go;
        if (Prefabs.Contains(f.Name) || Prefabs.Contains(key))
            go = Host.CreatePrefab(name);
        else
        {
            string parentField;
            Transform parent = owner.transform;
            // Relies on Fill having made the parent field first. "GameUISetting.ElementRemoveAd"
            // goes under the ScrollContent object.
            if (Parents.TryGetValue(key, out parentField))
                parent = ((Component)owner.GetType().GetField(parentField).GetValue(owner)).transform;
            else if (owner.transform.FindChild("Content") != null)
                parent = owner.transform.FindChild("Content");
            go = Child(parent, name);
        }
        // Laid out by the concrete type, so a base-typed field gets its subtype's size.
        Layouted(go, concrete, key, f.Name);
        // A GameObject field gets a bare object with no component built.
        if (concrete != typeof(GameObject))
            Build(go, concrete, key);
        if (Inactive.Contains(key))
            go.SetActive(false);
        // Returns what the field type needs: the object, its transform, or the component, which
        // may be the concrete subclass.
        return type == typeof(GameObject) ? go : typeof(Transform).IsAssignableFrom(type) ? go.transform : Get(go, type);
    }
}
