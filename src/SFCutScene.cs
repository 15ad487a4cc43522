using UnityEngine;

/// <summary>
/// The intro: one page shows at a time and each tap shows the next; a tap on the last page loads
/// level 1 through the level loader.
/// </summary>
public class SFCutScene : MonoBehaviour
{
	public GameObject[] Pages;

	private int _page;

	void Start()
	{
		ShowPage(0);
	}

	public void Touch()
	{
		if (_page >= Pages.Length)
		{
			return;
		}

		_page++;
		if (_page < Pages.Length)
		{
			ShowPage(_page);
		}
		else if (SFGooLevelLoader.GetInstance() != null)
		{
			SFGooLevelLoader.GetInstance().LoadLevel("1");
		}
		else
		{
			Application.LoadLevel("1");
		}
	}

	private void ShowPage(int page)
	{
		for (int i = 0; i < Pages.Length; i++)
		{
			Pages[i].SetActive(i == page);
		}
	}
}
