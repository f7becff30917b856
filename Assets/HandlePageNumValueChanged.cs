using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 监听听平板翻页 改变到某页后 ，在总设置板调用此方法 设置进度同步翻页
/// </summary>
public class HandlePageNumValueChanged : MonoBehaviour {

	public MegaBookBuilder m_Builder;

	public Slider m_Slider;

	public Text m_TipText;
	private void Start() {
		m_Slider.value = 0f;
		m_TipText.text = "0%";
		m_Builder.pageChangeEvent += PageChange;
	}
	/// <summary>
	/// Shows progress as current/total, e.g. 3 of 12 gives 0.25 and "25%". A total of 0 yields NaN
	/// or infinity.
	/// </summary>
	public void PageChange(int current, int total) {
		float value = (float)current / total;
		m_Slider.value = value;
		m_TipText.text = Mathf.Round(value * 100) +"%";
	}

	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Subscribed in Start and unsubscribed only here, so the slider still follows page changes
	/// after the panel is hidden and shown again.
	/// </summary>
	void OnDestroy() {
		m_Builder.pageChangeEvent -= PageChange;
	}
}
