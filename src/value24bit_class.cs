/*
 * Serializable holder for three float fields, hi2, hi and lo.
 */
using UnityEngine;

[System.Serializable]
public class value24bit_class {

        public float hi2;
        public float hi;
        public float lo;

}
