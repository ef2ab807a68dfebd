using UnityEngine;

/// <summary>
/// Floating health bar and name of a common enemy. It follows a point above the enemy and shows
/// while the enemy is locked on, or for showTime seconds after its health changes.
/// </summary>
public class BarInfo : MonoBehaviour {
	public UISprite hpBar;
	public UILabel nameLabel;
	public float showTime = 3f;

	EnemyAttributes enemy;
	Camera guiCam;
	bool locked = false;
	float shownUntil = 0f;
	bool isVisible = true;

	public void SetEnemy(EnemyAttributes newEnemy, Camera newGuiCam)
	{
		enemy = newEnemy;
		guiCam = newGuiCam;
		hpBar.fillAmount = enemy.Clamped01Health;
		ChangeLanguage();
		Reposition();
	}

	void LateUpdate()
	{
		Reposition();
	}

	public void setBarHP(float value)
	{
		hpBar.fillAmount = value;
		shownUntil = Time.time + showTime;
	}

	/// <summary>
	/// Places the bar over the enemy's selfBarRef plus selfBarOffset, and hides it when it is not
	/// to be shown or the point is behind the camera. Before SetEnemy there is nothing to follow.
	/// </summary>
	public void Reposition()
	{
		if (enemy == null)
			return;

		Vector3 viewPos = Camera.main.WorldToViewportPoint(enemy.selfBarRef.position + enemy.selfBarOffset);
		SetVisible((locked || Time.time < shownUntil) && viewPos.z > 0);
		if (isVisible)
		{
			transform.position = guiCam.ViewportToWorldPoint(viewPos);
			Vector3 localPos = transform.localPosition;
			localPos.z = 0;
			transform.localPosition = localPos;
		}
	}

	void SetVisible(bool newState)
	{
		if (newState != isVisible)
		{
			isVisible = newState;
			for (int i = 0; i < transform.childCount; i++)
				NGUITools.SetActive(transform.GetChild(i).gameObject, newState);
		}
	}

	public void ChangeLanguage()
	{
		nameLabel.text = TextManager.Translate(enemy.name);
	}

	// A locked bar stays shown until ForceOff.
	public void SetLocked()
	{
		locked = true;
	}

	public void ForceOff()
	{
		locked = false;
		shownUntil = 0f;
		SetVisible(false);
	}
}
