using System.Collections.Generic;
using UnityEngine;
using System;

public class ScoreBoard : MonoBehaviour
{
    public SpriteRenderer Thousand;
    public SpriteRenderer Hundred;
    public SpriteRenderer Dozen;

    public List<Sprite> Numbers;

    public void Start()
    {
    }

    public void UpdateScore(int score)
    {
        // Padded to three digits, so 7 becomes "007". Numbers must hold ten sprites for 0–9, in
        // order. The board holds three digits, so scores above 999 show 999.
        var text = Math.Min(score, 999).ToString().PadLeft(3, '0');
        Thousand.sprite = Numbers[Int32.Parse(text[0].ToString())];
        Hundred.sprite = Numbers[Int32.Parse(text[1].ToString())];
        Dozen.sprite = Numbers[Int32.Parse(text[2].ToString())];
    }
}
