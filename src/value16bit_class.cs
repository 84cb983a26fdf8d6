/*
 * Serializable holder for two float fields, hi and lo.
 */
using UnityEngine;

[System.Serializable]
public class value16bit_class {

        public float hi;
        public float lo;

}
