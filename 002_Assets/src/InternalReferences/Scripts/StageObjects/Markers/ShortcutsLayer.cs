using CommonLib;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keyboard shortcuts: the views register key combinations with their callbacks; each frame the keys are read
/// and the callback of a combination just completed is called.
/// </summary>
public class ShortcutsLayer : MonoBehaviour
{
    public class ShortcutCallback
    {
        // The keys to hold, the last one being the one pressed (e.g. LeftControl, S)
        public List<KeyCode> keyCombinations;
        public string description;
        public CommonUtils.GenericCallback callback;
    }

    // Modifier keys and their twin on the other side of the keyboard, which does as well
    private static readonly Dictionary<KeyCode, KeyCode> MODIFIERS = new Dictionary<KeyCode, KeyCode>
    {
        { KeyCode.LeftControl, KeyCode.RightControl },
        { KeyCode.RightControl, KeyCode.LeftControl },
        { KeyCode.LeftAlt, KeyCode.RightAlt },
        { KeyCode.RightAlt, KeyCode.LeftAlt },
        { KeyCode.LeftShift, KeyCode.RightShift },
        { KeyCode.RightShift, KeyCode.LeftShift }
    };

    private static ShortcutsLayer instance;

    private List<ShortcutCallback> shortcutCallbacks = new List<ShortcutCallback>();

    /// <summary>
    /// Called when the Control key is released.
    /// </summary>
    public CommonUtils.GenericCallback ControlUpCallback { get; set; }

    private void Awake()
    {
        instance = this;
    }

    public static ShortcutsLayer Instance
    {
        get
        {
            return instance;
        }
    }

    private void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// Registers the shortcuts; one already registered for the same keys is replaced.
    /// </summary>
    public void AddShortcutCallback(List<ShortcutCallback> callbacks)
    {
        foreach (ShortcutCallback shortcut in callbacks)
        {
            shortcutCallbacks.RemoveAll(registered => registered.keyCombinations.SequenceEqual(shortcut.keyCombinations));
            shortcutCallbacks.Add(shortcut);
        }
    }

    public void RemoveShortcutCallback(List<List<KeyCode>> keyCombinations)
    {
        foreach (List<KeyCode> keys in keyCombinations)
        {
            shortcutCallbacks.RemoveAll(registered => registered.keyCombinations.SequenceEqual(keys));
        }
    }

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.LeftControl) || Input.GetKeyUp(KeyCode.RightControl))
        {
            ControlUpCallback?.Invoke();
        }

        // A copy: a callback may add or remove shortcuts
        foreach (ShortcutCallback shortcut in shortcutCallbacks.ToList())
        {
            if (isPressed(shortcut.keyCombinations))
            {
                shortcut.callback?.Invoke();
            }
        }
    }

    // The last key went down this frame, the others are held, and no other modifier is held
    // (so that Control + Left Arrow is not also Left Arrow).
    private bool isPressed(List<KeyCode> keys)
    {
        int count = keys.Count;
        if (count == 0 || !Input.GetKeyDown(keys[count - 1]))
        {
            return false;
        }
        for (int i = 0; i < count - 1; i++)
        {
            if (!isHeld(keys[i]))
            {
                return false;
            }
        }
        foreach (KeyValuePair<KeyCode, KeyCode> modifier in MODIFIERS)
        {
            if (Input.GetKey(modifier.Key) && !keys.Contains(modifier.Key) && !keys.Contains(modifier.Value))
            {
                return false;
            }
        }
        return true;
    }

    private bool isHeld(KeyCode key)
    {
        KeyCode twin;
        return Input.GetKey(key) || (MODIFIERS.TryGetValue(key, out twin) && Input.GetKey(twin));
    }
}
