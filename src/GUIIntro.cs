/*
 * Plays an intro as a series of page objects under the "Scenes" child, numbered from 1 by their
 * names. IntroProcess is a coroutine: for each page it hides the previous scene, shows the new
 * one, waits one second, shows the "Button" child and then waits until OnClickNext is called
 * before moving on. It ends at once when the button child is missing, and ends at the first page
 * number that has no matching child.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUIIntro : MonoBehaviour
{
    private GameObject _nextButton = null;       

    private int _page = 0;
    private int _maxPage = 0;
    private bool _next = false;
    private GameObject _currentScene = null;
    private Dictionary<int, GameObject> _introScenes = null;

    #region Public Methods

    public GUIIntro() { }

    #endregion

    #region Private Methods

    private void Awake()
    {
        this._next = false;
        this._currentScene = null;

        Transform next_btn_tr = this.transform.FindChild("Button");
        if(next_btn_tr != null)
        {
            this._nextButton = next_btn_tr.gameObject;
        }

        this.InitializeIntroScenes();
    }

    private void InitializeIntroScenes()
    {
        this._introScenes = new Dictionary<int, GameObject>();

        Transform scenes_tr = this.transform.FindChild("Scenes");
        if (scenes_tr == null)
        {
            return;
        }

        for (int ii = 0; ii < scenes_tr.childCount; ii++)
        {
            Transform child = scenes_tr.GetChild(ii);
            if (child == null)
            {
                continue;
            }

            int page = 0;
            // Only children named with a whole number become pages; e.g. a child named "2" is page
            // 2, while one named "Title" is skipped. Two children with the same number make Add
            // throw.
            if (!int.TryParse(child.name, out page))
            {
                continue;
            }
                        
            this._introScenes.Add(page, child.gameObject);
        }

        this._page = 1;
        // The page count is the number of children, skipped ones included; the loop in
        // IntroProcess stops earlier at the first page number with no entry.
        this._maxPage = scenes_tr.childCount;
    }
    
    public void OnClickNext()
    {
        this._next = true;
        if(this._nextButton != null)
        {
            this._nextButton.SetActive(false);
        }
    }

    public IEnumerator IntroProcess()
    {
        if(this._introScenes == null)
        {
            yield break;
        }

        if(this._nextButton == null)
        {
            yield break;
        }

        while (this._page <= this._maxPage)
        {
            GameObject scene = null;

            if(!this._introScenes.TryGetValue(this._page, out scene))
            {
                break;
            }

            if(this._currentScene != null)
            {
                this._currentScene.SetActive(false);
            }

            if(scene != null)
            {
                this._currentScene = scene;
                this._currentScene.SetActive(true);
            }

            yield return new WaitForSeconds(1f);

            if (this._nextButton != null)
            {
                this._nextButton.SetActive(true);
            }

            // Waits here until OnClickNext sets _next, which also hides the button again until the
            // next page's one-second delay has passed.
            yield return StartCoroutine(this.WaitUntilNextTouched());
            

            this._page++;
            this._next = false;
        }        
    }

    private IEnumerator WaitUntilNextTouched()
    {
        while (!this._next)
        {
            yield return null;
        }
    }

    #endregion
}
