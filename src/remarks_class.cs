/*
 * Serializable remarks shown with the terrain and mesh lists; the tool keeps one for each and
 * reads none of its fields.
 */

[System.Serializable]
public class remarks_class {
}
