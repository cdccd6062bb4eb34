// Stand-in for NGUI's PropertyBinding and PropertyReference: a reference names a field or
// property of a component; a binding copies a value from one reference to the other.
using System;
using System.Reflection;
using UnityEngine;

public class PropertyReference
{
    const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    public PropertyReference(Component target, string fieldOrPropertyName) { this.target = target; name = fieldOrPropertyName; }

    public Component target { get; set; }
    public string name { get; set; }

    public bool isValid { get { return target != null && !string.IsNullOrEmpty(name) && Member() != null; } }

    MemberInfo Member()
    {
        if (target == null || string.IsNullOrEmpty(name)) return null;
        Type t = target.GetType();
        return (MemberInfo)t.GetField(name, Flags) ?? t.GetProperty(name, Flags);
    }

    public object Get()
    {
        MemberInfo m = Member();
        if (m is FieldInfo) return ((FieldInfo)m).GetValue(target);
        PropertyInfo p = m as PropertyInfo;
        return p != null && p.CanRead ? p.GetValue(target) : null;
    }

    public bool Set(object value)
    {
        MemberInfo m = Member();
        Type type = m is FieldInfo ? ((FieldInfo)m).FieldType : m is PropertyInfo ? ((PropertyInfo)m).PropertyType : null;
        if (type == null) return false;
        try
        {
            if (value != null && !type.IsInstanceOfType(value)) value = Convert.ChangeType(value, type);
            if (m is FieldInfo) ((FieldInfo)m).SetValue(target, value);
            else if (((PropertyInfo)m).CanWrite) ((PropertyInfo)m).SetValue(target, value);
            else return false;
            return true;
        }
        catch (Exception) { return false; }
    }

    public override string ToString() { return target == null ? "[none]" : target.GetType().Name + "." + name; }
}

public class PropertyBinding : MonoBehaviour
{
    /// <summary>
    /// NGUI's UpdateCondition also has OnFixedUpdate, which this stub leaves out.
    /// </summary>
    public enum UpdateCondition { OnStart = 0, OnUpdate = 1, OnLateUpdate = 2 }
    /// <summary>
    /// NGUI's Direction also has BiDirectional; without it here, only a cast value reaches the
    /// final branch of UpdateTarget.
    /// </summary>
    public enum Direction { SourceUpdatesTarget = 0, TargetUpdatesSource = 1 }

    public PropertyReference source { get; set; }
    public PropertyReference target { get; set; }
    public Direction direction { get; set; } = Direction.SourceUpdatesTarget;
    public UpdateCondition update { get; set; } = UpdateCondition.OnUpdate;
    /// <summary>
    /// editMode is never read here; NGUI uses it to keep the binding updating while in the editor.
    /// </summary>
    public bool editMode { get; set; } = true;

    object lastValue;

    void Start() { if (update == UpdateCondition.OnStart) UpdateTarget(); }
    void Update() { if (update == UpdateCondition.OnUpdate) UpdateTarget(); }
    void LateUpdate() { if (update == UpdateCondition.OnLateUpdate) UpdateTarget(); }

    // BiDirectional: whichever side changed since the last call is copied to the other.
    public void UpdateTarget()
    {
        if (source == null || target == null || !source.isValid || !target.isValid) return;
        if (direction == Direction.SourceUpdatesTarget) target.Set(source.Get());
        else if (direction == Direction.TargetUpdatesSource) source.Set(target.Get());
        else
        {
            object s = source.Get();
            if (!Equals(s, lastValue)) { lastValue = s; target.Set(s); }
            else
            {
                object t = target.Get();
                if (!Equals(t, lastValue)) { lastValue = t; source.Set(t); }
            }
        }
    }
}
