// The editor's part, in code: objects, components and inspector-style event wiring for the scenes.
// A scene is built while the engine holds its messages, so every field is set before any Awake.
using System;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Build
{
    public static GameObject Obj(string name, Transform parent, params Type[] types) => Make(name, parent, false, types);

    /// A UI object: a RectTransform and the given components.
    public static GameObject Ui(string name, Transform parent, params Type[] types) => Make(name, parent, true, types);

    public static T Obj<T>(string name, Transform parent, params Type[] types) where T : Component =>
        Make(name, parent, false, types).AddComponent<T>();

    public static T Ui<T>(string name, Transform parent, params Type[] types) where T : Component =>
        Make(name, parent, true, types).AddComponent<T>();

    static GameObject Make(string name, Transform parent, bool rect, Type[] types)
    {
        var go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        foreach (Type type in types) go.AddComponent(type);
        return go;
    }

    /// A prefab asset root (with a RectTransform), to be filled in like a scene object.
    public static GameObject Prefab(string name)
    {
        GameObject root = Engine.NewPrefab(name);
        root.AddComponent<RectTransform>();
        return root;
    }

    /// Inactive at the scene's start.
    public static T Off<T>(T component) where T : Component => Off(component.gameObject).GetComponent<T>();

    public static GameObject Off(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    public static RectTransform Rect(Component component) => (RectTransform)component.transform;

    public static void EventSystem() => Obj<EventSystem>("EventSystem", null);

    public static T At<T>(T component, float x, float y, float z) where T : Component
    {
        component.transform.localPosition = new Vector3(x, y, z);
        return component;
    }

    public static T Size<T>(T component, float width, float height) where T : Component
    {
        ((RectTransform)component.transform).sizeDelta = new Vector2(width, height);
        return component;
    }

    public static AnimationCurve Curve() => AnimationCurve.Linear(0, 0, 1, 1);

    public static Sprite Sprite(string name)
    {
        var texture = new Texture2D(8, 8) { name = name };
        var sprite = UnityEngine.Sprite.Create(texture, new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    /// A CanvasGroup (if missing) and a Fade along a linear curve.
    public static Fade Fade(GameObject go)
    {
        if (go.GetComponent<CanvasGroup>() == null) go.AddComponent<CanvasGroup>();
        var fade = go.AddComponent<Fade>();
        fade.fadeCurve = Curve();
        return fade;
    }

    public static TextMeshProUGUI Tmp(string name, Transform parent, string text = "")
    {
        var tmp = Size(Ui<TextMeshProUGUI>(name, parent), 4, 1);
        tmp.text = text;
        return tmp;
    }

    /// A TextMesh Pro label localized by key.
    public static TextMeshProUGUI Label(string name, Transform parent, string key)
    {
        var tmp = Tmp(name, parent);
        tmp.gameObject.AddComponent<TextMeshLocalizedText>().id = key;
        return tmp;
    }

    public static Text Text(string name, Transform parent) => Ui<Text>(name, parent);

    /// A button with an image and, when given, a label localized by key; a call set as in the inspector.
    public static Button Btn(string name, Transform parent, string labelKey = null, UnityAction call = null)
    {
        var button = Ui<Button>(name, parent, typeof(Image));
        if (labelKey != null) Label("Label", button.transform, labelKey);
        if (call != null) On(button.onClick, call);
        return button;
    }

    public static void On(UnityEvent e, UnityAction call) => UnityEventTools.AddPersistentListener(e, call);

    public static void On(UnityEventBase e, UnityAction<int> call, int argument) =>
        UnityEventTools.AddIntPersistentListener(e, call, argument);

    public static void On(UnityEventBase e, UnityAction<bool> call, bool argument) =>
        UnityEventTools.AddBoolPersistentListener(e, call, argument);

    public static void On(UnityEventBase e, UnityAction<string> call, string argument) =>
        UnityEventTools.AddStringPersistentListener(e, call, argument);

    /// An EventTrigger entry (the trigger added if missing) calling a method without arguments.
    public static void Trigger(GameObject go, EventTriggerType type, UnityAction call) =>
        UnityEventTools.AddVoidPersistentListener(Entry(go, type), call);

    /// An EventTrigger entry calling a method with a bool set as in the inspector.
    public static void Trigger(GameObject go, EventTriggerType type, UnityAction<bool> call, bool argument) =>
        UnityEventTools.AddBoolPersistentListener(Entry(go, type), call, argument);

    static EventTrigger.TriggerEvent Entry(GameObject go, EventTriggerType type)
    {
        var entry = new EventTrigger.Entry { eventID = type };
        (go.GetComponent<EventTrigger>() ?? go.AddComponent<EventTrigger>()).triggers.Add(entry);
        return entry.callback;
    }

    /// Click, enter and exit entries.
    public static void Triggers(GameObject go, UnityAction click, UnityAction enter, UnityAction exit)
    {
        if (click != null) Trigger(go, EventTriggerType.PointerClick, click);
        if (enter != null) Trigger(go, EventTriggerType.PointerEnter, enter);
        if (exit != null) Trigger(go, EventTriggerType.PointerExit, exit);
    }
}
