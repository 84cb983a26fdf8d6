/*
 * Serializable entry of the tool's stack of areas to generate; the tool keeps the list and reads
 * no field of an entry.
 */

[System.Serializable]
public class GenerateArea_Class {
}
