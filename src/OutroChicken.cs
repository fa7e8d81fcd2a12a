/*
 * Builds a random chicken from interchangeable parts. It turns off every bottom and top variant,
 * turns on one of each, and stacks them: the top goes on the bottom's connect point and the head
 * on the top's. Randomize skips about half of its calls and any call within 0.2s of the last
 * accepted one.
 */
using UnityEngine;


[ExecuteInEditMode]
public class OutroChicken : ExposedBehaviour
{
    public Transform head;
    public OutroChickenPart Bottom;
    public OutroChickenPart Top;
    public OutroChickenPart[] Bottoms;
    public OutroChickenPart[] Tops;

    /// <summary>
    /// Time.time of the last call that actually re-rolled the parts.
    /// </summary>
    private float lastRandom = 0;

    [Button(ButtonAttribute.Mode.Allways)]
    public void Randomize()
    {
        // Random.value > 0.5 makes about half the calls do nothing; the time check blocks re-rolls
        // less than 0.2s apart.
        if (Random.value > 0.5f || Time.time < lastRandom + 0.2f)
        {
            return;
        }

        lastRandom = Time.time;

        // disable all
        foreach (var bottom in Bottoms)
        {
            bottom.gameObject.SetActive(false);
        }

        foreach (var top in Tops)
        {
            top.gameObject.SetActive(false);
        }

        // enable one
        if (Bottoms.Length > 1)
        {
            OutroChickenPart newBottom = null;
            int partCount = Bottoms.Length;
            // Draws up to twice the variant count, stopping at the first draw that differs from
            // the current Bottom; with 3 bottoms that is at most 6 draws, and the current part is
            // kept if every draw hits it.
            for (int l = 0; l < partCount*2 && (newBottom == null || newBottom == Bottom); l++)
            {
                newBottom = Bottoms[Random.Range(0, Bottoms.Length)];
            }
            Bottom = newBottom;

            Bottom.gameObject.SetActive(true);
        }
        else if(Bottoms.Length == 1)
        {
            // With a single variant it is always chosen.
            Bottom = Bottoms [0];
            Bottom.gameObject.SetActive(true);
        }

        // top
        if (Tops.Length > 1)
        {
            OutroChickenPart newTop = null;
            int partCount = Tops.Length;
            for (int l = 0; l < partCount*2 && (newTop == null || newTop == Top); l++)
            {
                newTop = Tops[Random.Range(0, Tops.Length)];
            }
            Top = newTop;

            Top.gameObject.SetActive(true);
        }
        else if(Tops.Length == 1)
        {
            Top = Tops [0];
            Top.gameObject.SetActive(true);
        }

        // Runs after both parts are picked, so the top is set on the new bottom.
        UpdatePositions();
    }

    void UpdatePositions()
    {
        // Top is placed first, then the head is taken from Top's connect point.
        Top.transform.position = Bottom.connectPoint.transform.position;
        Top.transform.rotation = Bottom.connectPoint.transform.rotation;

        head.transform.position = Top.connectPoint.transform.position;
        head.transform.rotation = Top.connectPoint.transform.rotation;

    }

}
