// Stand-in for HOTween (Holoville.HOTween), the tweening library: a tween sets its properties to
// their end values at once (by reflection on the target's properties or fields) and is finished.
// Easing and delays change nothing when there is no time in between.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween
{
    public enum EaseType
    {
        Linear,
        EaseInQuad,
        EaseOutQuad,
        EaseInOutQuad,
        EaseInCubic,
        EaseOutCubic,
        EaseInOutCubic,
        EaseInBack,
        EaseOutBack,
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
    }

    /// <summary>What a tween does: the properties it changes and how.</summary>
    public class TweenParms
    {
        internal class Property
        {
            internal string name;
            internal object value;
            internal bool relative;
        }

        internal readonly List<Property> properties = new List<Property>();
        internal bool pixelPerfect;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;

        public TweenParms Prop(string propName, object endValue, bool relative = false)
        {
            properties.Add(new Property { name = propName, value = endValue, relative = relative });
            return this;
        }

        public TweenParms Ease(EaseType easeType)
        {
            return this;
        }

        public TweenParms Delay(float delay)
        {
            return this;
        }

        /// <summary>Number values end rounded to whole numbers.</summary>
        public TweenParms PixelPerfect()
        {
            pixelPerfect = true;
            return this;
        }

        public TweenParms Loops(int loops, LoopType loopType)
        {
            this.loops = loops;
            this.loopType = loopType;
            return this;
        }
    }

    /// <summary>A tween; here always finished.</summary>
    public class Tweener
    {
        public IEnumerator WaitForCompletion()
        {
            yield break;
        }
    }

    public static class HOTween
    {
        public static Tweener To(object target, float duration, TweenParms parms)
        {
            // A yoyo with an even number of loops ends where it started.
            if (parms.loopType != LoopType.Yoyo || parms.loops % 2 != 0)
            {
                foreach (TweenParms.Property p in parms.properties) Apply(target, p, parms.pixelPerfect);
            }
            return new Tweener();
        }

        public static Tweener To(object target, float duration, string propName, object endValue)
        {
            return To(target, duration, new TweenParms().Prop(propName, endValue));
        }

        public static Tweener To(object target, float duration, string propName, object endValue, bool isRelative, EaseType easeType, float delay)
        {
            return To(target, duration, new TweenParms().Prop(propName, endValue, isRelative));
        }

        /// <summary>A shake ends where it started.</summary>
        public static Tweener Shake(object target, float duration, TweenParms parms, float amplitude, float period)
        {
            return new Tweener();
        }

        /// <summary>Tweens here finish as they start, so none is ever left running.</summary>
        public static void Kill()
        {
        }

        private static void Apply(object target, TweenParms.Property p, bool pixelPerfect)
        {
            Type type = target.GetType();
            PropertyInfo property = type.GetProperty(p.name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            FieldInfo field = property == null ? type.GetField(p.name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
            Type valueType = property != null ? property.PropertyType : field.FieldType;
            object value = p.value;
            Plugins.PlugQuaternion plug = value as Plugins.PlugQuaternion;
            if (plug != null) value = Quaternion.Euler(plug.euler);
            if (p.relative) value = (dynamic)(property != null ? property.GetValue(target) : field.GetValue(target)) + (dynamic)value;
            if (pixelPerfect && (value is float || value is double)) value = Math.Round(Convert.ToDouble(value));
            if (value is IConvertible && value.GetType() != valueType) value = Convert.ChangeType(value, valueType);
            if (property != null) property.SetValue(target, value);
            else field.SetValue(target, value);
        }
    }
}

namespace Holoville.HOTween.Plugins
{
    /// <summary>A rotation end value given as Euler angles (Beyond360: the angles are taken as they are).</summary>
    public class PlugQuaternion
    {
        internal readonly Vector3 euler;

        public PlugQuaternion(Vector3 endEuler)
        {
            euler = endEuler;
        }

        public PlugQuaternion Beyond360()
        {
            return this;
        }
    }
}
