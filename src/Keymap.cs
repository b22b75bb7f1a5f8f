/*
 * Maps each GamePadKeys value to one keyboard key. Add replaces any earlier binding with a
 * one-item list, so Get returns the latest key; Get throws KeyNotFoundException for a value never
 * added.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace Charge
{
    class Keymap
    {
        private Dictionary<GamePadKeys, List<Keys>> bindings;

        public Keymap()
        {
            bindings = new Dictionary<GamePadKeys, List<Keys>>();
        }

        public void Add(GamePadKeys gk, Keys k)
        {
            List<Keys> values = new List<Keys>();
            values.Add(k);

            if (bindings.ContainsKey(gk))
            {
                bindings.Remove(gk);
                bindings.Add(gk, values);
            }
            else
            {
                bindings.Add(gk, values);
            }    
        }

        public Keys Get(GamePadKeys gk)
        {
            return bindings[gk][0];
        }
    }
}
