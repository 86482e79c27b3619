/*
 * Adds up integer energy and reports each change to listeners. When the total reaches _max, the
 * full callback fires and one _max is taken off, so the leftover energy carries into the next
 * fill.
 */
using System;
using Game.Bacon.Puzzle.Model;
using UnityEngine;

namespace Game.Bacon.Puzzle.Utility
{
    public class EnergyDrink
    {
        public int _max = 100;       // Drink Max  
        public int _currentEnergy;

        public Action<float> drinkUpdateAction;
        public Action drinkFullAction;
        
        public EnergyDrink(int max)
        {
            _max = max;
        }

        public float currentEnergy
        {
            get { return _currentEnergy; }
        }

        public float currentEnergyValue
        {
            // This is the fraction of the current fill. With _max 100 and energy 250, 250 % 100 =
            // 50 and 50 / 100f = 0.5. _max must not be zero.
            get { return _currentEnergy % _max / (float) _max; }
        }

        public void UpdateDrink()
        {
            if (drinkUpdateAction != null)
            {
                // Listeners get the raw total before it wraps, not the fraction.
                drinkUpdateAction(currentEnergy);
            }
            if (_currentEnergy >= _max)
            {
                if (drinkFullAction != null)
                {
                    drinkFullAction();
                }
                // Only one _max is taken off per update. Adding 250 with _max 100 fires the full
                // callback once and leaves 150.
                _currentEnergy -= _max;
            }
        }
        
        public void Clear()
        {
            _currentEnergy = 0;
        }
        
        public void AddEnergy(int energy)
        {
            _currentEnergy += energy;
            UpdateDrink();
        }
    }
}
