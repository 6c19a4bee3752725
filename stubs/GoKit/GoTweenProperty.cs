// Stand-in for GoKit's tween properties: one named public property or field of a target, found by
// reflection, moved towards an end value (floatProp, intProp, colorProp) or wobbled around its start
// value (the author's oscillateFloatProp and oscillateColorProp).
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A property that a tween animates. The config holds unbound ones (no target); each tween binds its
/// own copy to its target, reads the start value when it starts and writes the value at each frame.
/// Values are handled as arrays of floats: one for float and int members, four (r, g, b, a) for Color.
/// </summary>
internal class GoTweenProperty
{
    internal readonly string name;
    readonly bool _isColor;
    readonly bool _isRelative;
    readonly bool _isOscillation;
    readonly float[] _value;
    readonly float _period;

    object _target;
    PropertyInfo _property;
    FieldInfo _field;
    Type _memberType;
    float[] _start;
    float[] _change;
    bool _hasStarted;

    /// <summary>
    /// A value to reach (value absolute, or added to the start when isRelative), or an oscillation
    /// with a period in seconds (value is the peak, or the amplitude when isRelative).
    /// </summary>
    internal GoTweenProperty(string name, bool isColor, float[] value, bool isRelative, bool isOscillation, float period)
    {
        this.name = name;
        _isColor = isColor;
        _value = value;
        _isRelative = isRelative;
        _isOscillation = isOscillation;
        _period = period;
    }

    internal static float[] Components(Color c)
    {
        return new float[] { c.r, c.g, c.b, c.a };
    }

    /// <summary>A copy for one tween, bound to the public property or field of that name on target.</summary>
    internal GoTweenProperty Bind(object target)
    {
        if (target == null) throw new ArgumentNullException("target", "GoKit: a tween needs a target");
        GoTweenProperty bound = new GoTweenProperty(name, _isColor, _value, _isRelative, _isOscillation, _period);
        bound._target = target;
        Type type = target.GetType();
        const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy;
        PropertyInfo property = null;
        try
        {
            property = type.GetProperty(name, flags);
        }
        catch (AmbiguousMatchException)
        {
            // A property hidden with "new" in a subclass: take the most derived one.
            for (Type t = type; t != null && property == null; t = t.BaseType)
            {
                property = t.GetProperty(name, flags | BindingFlags.DeclaredOnly);
            }
        }
        if (property != null && property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
        {
            bound._property = property;
            bound._memberType = property.PropertyType;
        }
        else
        {
            FieldInfo field = type.GetField(name, flags);
            if (field == null || field.IsInitOnly)
            {
                throw new ArgumentException("GoKit: " + type.Name + " has no public read-write property or field named " + name);
            }
            bound._field = field;
            bound._memberType = field.FieldType;
        }
        bool memberIsColor = bound._memberType == typeof(Color);
        bool memberIsNumber = bound._memberType == typeof(float) || bound._memberType == typeof(int);
        if (_isColor ? !memberIsColor : !memberIsNumber)
        {
            throw new ArgumentException("GoKit: " + type.Name + "." + name + " is a " + bound._memberType.Name + ", which this tween property cannot animate");
        }
        return bound;
    }

    /// <summary>Reads the start value and works out the change to apply over the tween.</summary>
    internal void Start()
    {
        _start = Read();
        _change = new float[_start.Length];
        for (int i = 0; i < _start.Length; i++)
        {
            _change[i] = _isRelative ? _value[i] : _value[i] - _start[i];
        }
        _hasStarted = true;
    }

    /// <summary>
    /// Writes the value for an eased progress (0 start, 1 end). An oscillation runs on the eased time
    /// (easedProgress * duration) and is back on the start value when progress reaches 1.
    /// </summary>
    internal void Apply(float progress, float easedProgress, float duration)
    {
        if (!_hasStarted) return;
        float[] v = new float[_start.Length];
        if (_isOscillation)
        {
            float wave = 0f;
            if (progress < 1f && _period > 0f)
            {
                wave = (float)Math.Sin(2.0 * Math.PI * easedProgress * duration / _period);
            }
            for (int i = 0; i < v.Length; i++) v[i] = _start[i] + _change[i] * wave;
        }
        else if (easedProgress == 1f)
        {
            for (int i = 0; i < v.Length; i++) v[i] = _start[i] + _change[i];
            if (!_isRelative) Array.Copy(_value, v, v.Length);
        }
        else
        {
            for (int i = 0; i < v.Length; i++) v[i] = _start[i] + _change[i] * easedProgress;
        }
        Write(v);
    }

    /// <summary>Puts an oscillation that has started back on its start value (used when the property is taken away).</summary>
    internal void RestoreOscillationStart()
    {
        if (_isOscillation && _hasStarted) Write(_start);
    }

    float[] Read()
    {
        object o = _property != null ? _property.GetValue(_target, null) : _field.GetValue(_target);
        if (_isColor) return Components((Color)o);
        return new float[] { Convert.ToSingle(o) };
    }

    void Write(float[] v)
    {
        object o;
        if (_isColor) o = new Color(v[0], v[1], v[2], v[3]);
        else if (_memberType == typeof(int)) o = (int)Math.Round(v[0], MidpointRounding.AwayFromZero);
        else o = v[0];
        if (_property != null) _property.SetValue(_target, o, null);
        else _field.SetValue(_target, o);
    }
}
