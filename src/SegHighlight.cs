/*
 * Shows one highlighted dartboard segment at a time and pulses its material colour. For numbered
 * segments, it rotates the whole object so the highlight sits over that number. HighlightComponent
 * picks and aims the segment, and clearHighlight hides them all and stops the pulse.
 */
using UnityEngine;

public class SegHighlight : MonoBehaviour
{
    public GameObject BullSeg;
    public GameObject OuterBullSeg;
    public GameObject DoubleSeg;
    public GameObject SingleSeg;
    public GameObject TrebleSeg;
    public GameObject FullSeg;

    private GameObject activeObj;
    public Color color0 = Color.red;
    public Color color1 = Color.blue;
    public float duration = 0.8F;
    void Update()
    {
        if (activeObj != null)
        {
            // phi runs from 0 to 1 and back every two durations; with duration 0.8 at time 1.0,
            // PingPong gives 0.6 and phi is 0.75.
            float phi = Mathf.PingPong(Time.time, duration) / duration;
            activeObj.GetComponent<Renderer>().material.SetColor("_color", Color.Lerp(color0, color1, phi));
        }
    }

    public void HighlightComponent(GameModeBase.BoardComponent seg, int number)
    {

        clearHighlight();
        bool color = true;

		switch (seg) {
		case GameModeBase.BoardComponent.ComponentWedge:
			SingleSeg.SetActive (true);
			activeObj = SingleSeg;
			break;
		case GameModeBase.BoardComponent.ComponentDoubleRing:
			DoubleSeg.SetActive (true);
			activeObj = DoubleSeg;
			break;

		case GameModeBase.BoardComponent.ComponentTripleRing:
			TrebleSeg.SetActive (true);
			activeObj = TrebleSeg;
			break;
		case GameModeBase.BoardComponent.ComponentBull:
			OuterBullSeg.SetActive (true);
			activeObj = OuterBullSeg;
			// Bull rings are centred, so they skip the rotation below.
			color=false;
			break;
		case GameModeBase.BoardComponent.ComponentDoubleBull:
			BullSeg.SetActive (true);
			activeObj = BullSeg;
			color=false;
			break;
		case GameModeBase.BoardComponent.ComponentFull:
			FullSeg.SetActive (true);
			activeObj = FullSeg;
			break;
        }

        if (color)
        {
            // Board numbers in order from 20; slicePos[i] becomes the angle of number i+1 in
            // 18-degree steps, so 6, at index 5, sits at 90 degrees.
            int[] boardPos = { 20, 1, 18, 4, 13, 6, 10, 15, 2, 17, 3, 19, 7, 16, 8, 11, 14, 9, 12, 5 };

            float[] slicePos = new float[20];
            for (int i = 0; i < 20; i++)
            {
                for (int j = 0; j < 20; j++)
                {
                    if (boardPos[j] == i + 1)
                    {
                        slicePos[i] = j * 2 * Mathf.PI / 20;
                        break;
                    }
                }
            }
            // number must be 1 to 20 for every non-bull component; other values index outside
            // slicePos and throw.
            gameObject.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -slicePos[number - 1] * Mathf.Rad2Deg));
        }
    }

    public void clearHighlight()
    {
        // Nulling activeObj stops Update from recolouring a hidden segment.
        activeObj = null;

        SingleSeg.SetActive(false);
        DoubleSeg.SetActive(false);
        TrebleSeg.SetActive(false);
        OuterBullSeg.SetActive(false);
        BullSeg.SetActive(false);
        FullSeg.SetActive(false);
    }
}
