/*
 * Builds a grid of faint squares once, and each time the object is enabled reveals them in
 * shuffled order a batch at a time. Awake makes 24 by 8, or 192, inactive copies of
 * squareTemplate, each with a random alpha. OnEnable shuffles the list, hides every square and
 * resets the counter and ticker. Update then activates up to 11 squares whenever the ticker fires,
 * until all are shown.
 */
using System.Collections.Generic;
using JALNERO.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.CampaignManager.Starmap
{
    public class SquaresBackground : MonoBehaviour
    {
        public GameObject squareTemplate;

        private List<GameObject> images = new List<GameObject>();

        private int enabledCount = 0;
        private Ticker enabledTick;

        private void Awake()
        {
            // The guard means the grid is built only once, even if Awake logic runs again on a
            // populated list.
            if (images.Count == 0)
            {
                for (int yIndex = 0; yIndex < 8; yIndex++)
                {
                    for (int xIndex = 0; xIndex < 24; xIndex++)
                    {
                        var g = Instantiate(squareTemplate);
                        g.transform.SetParent(this.transform);
                        // Squares are spaced 100 units apart horizontally and 200 vertically in
                        // local space.
                        g.transform.localPosition = new Vector3(xIndex * 100, yIndex * 200, 0);
                        g.transform.localRotation = Quaternion.identity;
                        g.transform.localScale = new Vector3(1, 1, 1);
                        g.SetActive(false);

                        // The alpha is random between 0 and 0.16, which gives each square a
                        // different faint grey.
                        g.GetComponent<Image>().color = new Color(0.32f, 0.32f, 0.32f, UnityEngine.Random.Range(0, 0.16f));
                        images.Add(g);
                    }
                }
            }
        }

        private void OnEnable()
        {
            images.DoShuffle();
            enabledCount = 0;
            enabledTick = new Ticker(0.01f);

            for (int i = 0; i < images.Count; i++)
            {
                images[i].SetActive(false);
            }
        }

        private void Update()
        {
            if (enabledCount < images.Count)
            {
                // With 192 squares at 11 per tick, 17 ticks show 187 squares, and the 18th shows
                // the last 5.
                if (enabledTick.tick())
                {
                    //Progressively activate
                    for (int i = 0; i < 11; i++)
                    {
                        if (enabledCount < images.Count)
                        {
                            images[enabledCount].SetActive(true);
                            enabledCount++;
                        }
                    }
                }
            }
        }
    }
}
