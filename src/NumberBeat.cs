/*
 * Counts the attached Text's number up from zero each time the object is enabled, reaching the
 * value read once in Start after about half a second.
 */
using UnityEngine;
using UnityEngine.UI;
public class NumberBeat : MonoBehaviour
{
    float number;
    float BeatNumber;
    float speedBeat;
    void Start()
    {
        number = float.Parse(GetComponent<Text>().text);
        // Per-second rate chosen so the count takes 0.5 s; for example, 200 gives 400 per second.
        speedBeat = number / 0.5f;
    }
    void OnEnable()
    {
        BeatNumber = 0;
    }
    void Update()
    {
        if (BeatNumber < number)
        {
            BeatNumber += speedBeat * Time.deltaTime;
            GetComponent<Text>().text = "" + System.Math.Round(BeatNumber);
        }
        else
        {
            GetComponent<Text>().text = "" + number;
        }
    }

}
