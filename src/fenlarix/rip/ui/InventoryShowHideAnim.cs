/*
 * Plays the inventory opening animation with DOTween. First the two javelin images grow sideways
 * from zero width; then the header and footer slide into place while their backgrounds fade in.
 * Finally the header menu and content appear and InventoryTabsManager.OnShow runs. Initialise
 * takes the current scale and positions as the end state and derives hidden start values from
 * them, and RewindAnim snaps everything to that start state, so Initialise must first run while
 * the objects are in their finished layout.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace fenlarix.rip.ui
{
  public sealed class InventoryShowHideAnim : MonoBehaviour
  {
    [SerializeField] private float expandJavelinSpeed;
    [SerializeField] private float raiseJevelinSpeed;
    [SerializeField] private float raiseJavelinDelay;


    [SerializeField] private Ease expandJavelinEaseType;
    [SerializeField] private Ease raiseJavelinEaseType;

    [SerializeField] private Transform javelinImage;
    [SerializeField] private Transform bottomJavelinImage;
    [SerializeField] private Transform headerTransform;
    [SerializeField] private Transform footerTransform;
    [SerializeField] private GameObject headerMenuGO;

    [SerializeField] private Image headerBackgroundAlpha;
    [SerializeField] private Image footerBackgroundAlpha;
    [SerializeField] private GameObject contentPanel;

    [SerializeField] private InventoryTabsManager inventoryTabsManager;

    private Vector3 startScale;
    private Vector3 endScale;
    private Vector3 startPosition;
    private Vector3 endPosition;

    private Vector3 footerTransformStartPosition;
    private Vector3 footerTransformEndPosition;

    private Color headerBackgroundHiddenColor = new Color(1f, 1f, 1f, 0f);

    private bool isInitialised;

    public void Initialise()
    {
      // Only x is zeroed, so the javelins grow sideways; both javelins use the start and end scale
      // taken from javelinImage.
      startScale = new Vector3(0, javelinImage.localScale.y, javelinImage.localScale.z);
      endScale = new Vector3(javelinImage.localScale.x, javelinImage.localScale.y, javelinImage.localScale.z);
      endPosition = headerTransform.localPosition;
      footerTransformEndPosition = footerTransform.localPosition;

      float javelinImageY = javelinImage.gameObject.transform.localPosition.y;
      float bottomJavelinImageY = bottomJavelinImage.gameObject.transform.localPosition.y;
      // The header starts at the javelin's y minus half the javelin height: with the javelin at y
      // 200 and 40 high, it starts at 180 and rises to its saved position.
      startPosition = new Vector3(endPosition.x, javelinImageY - javelinImage.GetComponent<RectTransform>().sizeDelta.y * 0.5f, endPosition.z);

      // The footer starts at minus the bottom javelin's y plus half the top javelin's height: with
      // the bottom javelin at y -200 and a height of 40, it starts at 220.
      footerTransformStartPosition = new Vector3(footerTransformEndPosition.x, -bottomJavelinImageY + javelinImage.GetComponent<RectTransform>().sizeDelta.y * 0.5f, footerTransformEndPosition.z);

      isInitialised = true;
    }

    public void RewindAnim()
    {
      if (!isInitialised)
      {
        Initialise();
      }

      headerMenuGO.SetActive(false);
      javelinImage.localScale = startScale;
      bottomJavelinImage.localScale = startScale;
      headerTransform.localPosition = startPosition;
      footerTransform.localPosition = footerTransformStartPosition;
      // Both backgrounds become transparent white; DOFade later brings only the alpha back to 1.
      headerBackgroundAlpha.color = headerBackgroundHiddenColor;
      footerBackgroundAlpha.color = headerBackgroundHiddenColor;
      contentPanel.SetActive(false);
    }

    public void OnShow()
    {
      AkSoundEngine.PostEvent(AkEventId.PLAY_CODEX_OPEN, this.gameObject);
      if(!isInitialised)
      {
        Initialise();
      }
      // Only the top javelin's tween triggers the next step; the bottom one runs alongside it with
      // the same duration and ease.
      javelinImage.DOScale(endScale, expandJavelinSpeed).SetEase(expandJavelinEaseType).OnComplete(OnJavelinExpanded);
      bottomJavelinImage.DOScale(endScale, expandJavelinSpeed).SetEase(expandJavelinEaseType);
    }

    public void OnJavelinExpanded()
    {
      // The four tweens share delay, duration and ease, so header, footer and backgrounds finish
      // together; only the header move triggers OnShowComplete.
      headerTransform.DOLocalMove(endPosition, raiseJevelinSpeed).SetDelay(raiseJavelinDelay).SetEase(raiseJavelinEaseType).OnComplete(OnShowComplete);
      footerTransform.DOLocalMove(footerTransformEndPosition, raiseJevelinSpeed).SetDelay(raiseJavelinDelay).SetEase(raiseJavelinEaseType);
      headerBackgroundAlpha.DOFade(1f, raiseJevelinSpeed).SetDelay(raiseJavelinDelay).SetEase(raiseJavelinEaseType);
      footerBackgroundAlpha.DOFade(1f, raiseJevelinSpeed).SetDelay(raiseJavelinDelay).SetEase(raiseJavelinEaseType);
    }

    public void OnShowComplete()
    {
      headerMenuGO.SetActive(true);
      contentPanel.SetActive(true);

      // Tabs are shown only after the whole animation has finished.
      inventoryTabsManager.OnShow();
    }
  }
}
