/*
 * Runs a tarot encounter stage: BeginSequence loads the tarot config into dataSO, builds a stacked
 * deck and sets running, after which Update drives a per-frame state machine keyed on
 * cardInPlayStatus. Each round moves the camera to the deck, fans the deck the first time, waits
 * for a click on a card, dresses that card as the next entry of cardDrawOrder, sends it to
 * examination, plays an optional Ink comment, then moves it to the board marker for its slot. The
 * Examinining state is left only through the OnCardCommentDone callback, not from Update. Once
 * numCardsPlaced reaches the cardDrawOrder count the stage ends with RoundWin.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace fenlarix.rip
{
    /// <summary>
    /// Pairs a card's TarotCard component with the Lerper that moves it.
    /// </summary>
    public class CardInfo
    {
        public TarotCard card;
        public Lerper lerper;
    }

    public class EncounterStageTarot : EncounterStage
    {
        /// <summary>
        /// Cards still in the stack; index 0 is the last card instantiated and sits highest, and
        /// drawn cards are removed.
        /// </summary>
        private List<CardInfo> deck = new List<CardInfo>();
        private EncounterStageConfigDataTarotSO dataSO;
        private CameraDirector camDir;
        /// <summary>
        /// Counts cards placed on the board; it indexes both cardDrawOrder and
        /// boardPositionMarkers, and reaching the cardDrawOrder count ends the stage.
        /// </summary>
        private int numCardsPlaced;
        /// <summary>
        /// Null while no card is drawn; ShouldPick and CheckForCardSelection do nothing while it is
        /// set.
        /// </summary>
        private CardInfo cardInPlay;
        private eCardInPlayStatus cardInPlayStatus;
        private Camera deckCamera;
        /// <summary>
        /// Gap between stacked cards along each card's up axis, so with ten cards the top one sits
        /// 0.009 above the marker.
        /// </summary>
        private float cardSeparation = 0.001f;
        /// <summary>
        /// Keeps the fan animation and intro story to once per stage.
        /// </summary>
        private bool deckFanned = false;
        private Lerper camLerper;
        /// <summary>
        /// Forward direction of deck[0] at build time, used as the base direction of the fan curve.
        /// </summary>
        private Vector3 deckOrientation;


        public override EncounterStageType Type { get => EncounterStageType.Tarot; }

        public override void BuildStage()
        {
        }

        protected override void BeginSequence()
        {
            Debug.LogFormat("EncounterStageTarot '{0}' has begun", name);
            dataSO = sequenceSO?.data?.configDataSO as EncounterStageConfigDataTarotSO;

            // Order matters: BuildDeck reads dataSO, and BeginRound sets running last so Update
            // only starts once the deck and camera lerper exist.
            BuildDeck();
            StartNewStage();
            BeginRound();
        }

        public override void Terminate()
        {
            running = false;
        }

        private void StartNewStage()
        {
            camDir = CameraDirector.director;
            camLerper = StageCamera?.GetComponentInChildren<Lerper>(true);
        }

        private void BeginRound()
        {
            running = true;
        }

        /// <summary>
        /// Each handler only checks a condition and advances the state when it holds, so one step
        /// can span many frames.
        /// </summary>
        private void Update()
        {
            if (!running)
            {
                return;
            }

            switch (cardInPlayStatus)
            {
                case eCardInPlayStatus.None:
                    ShouldPick();
                    break;

                case eCardInPlayStatus.MoveToPick:
                    CheckArrivedAtPicking();
                    break;

                case eCardInPlayStatus.Picking:
                    CheckForCardSelection();
                    break;

                case eCardInPlayStatus.MoveToExamination:
                    CheckArrivedAtExamination();
                    break;

                case eCardInPlayStatus.Examinining:
                    break;

                case eCardInPlayStatus.MoveToPlacing:
                    CheckArrivedAtPlacement();
                    break;
            }
        }

        private void BuildDeck()
        {
            // Creates cardDeckSize cards; a size of zero leaves the deck empty and deckOrientation
            // unset.
            for (int idx = 0; idx < dataSO.data.cardDeckSize; ++idx)
            {
                var card = Instantiate(dataSO.data.tarotCardTemplate);
                var cardInfo = new CardInfo()
                {
                    card = card.GetComponent<TarotCard>(),
                    lerper = card.GetComponent<Lerper>()
                };

                card.transform.parent = transform;
                // Without a marker the cards keep the template's transform and are not stacked.
                if ((bool)dataSO.data.tempDeckMarker)
                {
                    card.transform.position = dataSO.data.tempDeckMarker.position;
                    card.transform.rotation = dataSO.data.tempDeckMarker.rotation;

                    // For example idx 3 gives an offset of 0.003 along the card's up axis.
                    Vector3 offset = card.transform.up * (cardSeparation * idx);
                    Vector3 newPos = dataSO.data.tempDeckMarker.position + offset;
                    card.transform.position = newPos;
                }

                // Inserting at the front makes deck[0] the last and highest card.
                deck.Insert(0, cardInfo);
            }

            if (deck.Count > 0)
            {
                deckOrientation = deck[0].card.transform.forward;
            }
        }

        private void ShouldPick()
        {
            if (cardInPlay != null)
            {
                return;
            }

            // All scripted cards have been placed, so the stage finishes instead of starting
            // another pick.
            if (numCardsPlaced >= dataSO.data.cardDrawOrder.Count())
            {
                // end round
                EndSequence();
                return;
            }

            if (!deckFanned)
            {
                PrepDeckFanPosition();
            }

            // The camera heads to the deck marker over 0.5; CheckArrivedAtPicking waits for it
            // before allowing selection.
            camLerper?.SetTarget(dataSO.data.deckCamMarker, MoveStyle.OverTime, 0.5, -1);
            cardInPlayStatus = eCardInPlayStatus.MoveToPick;
        }

        private void CheckArrivedAtPicking()
        {
            // Advances only once camLerper exists and reports arrival.
            if (camLerper && camLerper.Arrived)
            {
                if (!deckFanned)
                {
                    DeckOpenFan();
                    deckFanned = true;
                }

                cardInPlayStatus = eCardInPlayStatus.Picking;
            }
        }

        private void ActivateDeckCamera()
        {
            if (deckCamera == null)
            {
                deckCamera = dataSO?.data.tarotDeckCam?.Instance?.Camera;
            }

            if (deckCamera)
            {
                CameraDirector.director?.AddCamera(deckCamera, false);
                CameraDirector.director?.SetActiveCamera(deckCamera, null);
            }
        }

        private void CheckForCardSelection()
        {
            if (cardInPlay != null)
            {
                return;
            }

            if (Input.GetMouseButtonDown(0))
            {
                // The ray is cast from whichever camera the director currently has active.
                Camera deckCam = CameraDirector.director.activeCamera;
                if (deckCam != null)
                {
                    var ray = deckCam.ScreenPointToRay(Input.mousePosition);
                    RaycastHit[] hits = Physics.RaycastAll(ray);
                    if (hits != null)
                    {
                        // Keeps hits on objects under a TarotCard and orders them by world height,
                        // so where cards overlap the highest one is taken.
                        var sorted = hits.Where(r => r.transform.GetComponentInParent<TarotCard>() != null);
                        sorted = sorted?.OrderByDescending(r => r.transform.position.y);
                        GameObject topCardGO = (sorted?.Count() ?? 0) > 0 ? sorted.ElementAt(0).transform.gameObject : null;

                        if (topCardGO != null)
                        {
                            var card = topCardGO.GetComponentInParent<TarotCard>();
                            DrawCard(card);
                        }
                    }
                }
            }
        }

        private void DrawCard(TarotCard card)
        {
            if (numCardsPlaced >= dataSO.data.cardDrawOrder.Count())
            {
                return;
            }

            // If the clicked card is not found in the deck, the top card (deck[0]) is drawn
            // instead.
            cardInPlay = deck.Find(d => d.card == card);

            if (cardInPlay == null || !deck.Remove(cardInPlay))
            {
                cardInPlay = deck[0];
                deck.RemoveAt(0);
            }

            if (cardInPlay != null)
            {
                // Face and type come from the draw order at numCardsPlaced, not from the clicked
                // card, so whichever card is clicked becomes the next scripted card.
                TarotCardDataSO cardData = dataSO.data.cardDrawOrder[numCardsPlaced].cardDataSO;
                // A new material copied from the face material, so the texture change affects only
                // this card.
                Material faceMat = new Material(cardInPlay.card.FaceMaterial);
                faceMat.SetTexture("_MainTex", cardData.CardFaceTexture);

                Vector2 scale = new Vector2(1.0f, 1.0f);
                // Scaling by -1 on both axes flips the face texture both ways, showing a reversed
                // card upside down.
                if (cardData.CardReversed)
                {
                    scale = new Vector2(-1.0f, -1.0f);
                }
                faceMat.mainTextureScale = scale;

                cardInPlay.card.Configure(cardData.Type, faceMat);

                // Card and camera start moving together; CheckArrivedAtExamination waits for both
                // to arrive.
                cardInPlay?.lerper?.SetTarget(dataSO.data.examinationMarker, MoveStyle.OverTime, -1, -1);
                cardInPlayStatus = eCardInPlayStatus.MoveToExamination;

                camLerper.SetTarget(dataSO.data.boardCamMarker, MoveStyle.OverTime, 0.5, -1);
            }
        }

        private void CheckArrivedAtExamination()
        {
            if (cardInPlay?.lerper?.Arrived == true && camLerper.Arrived)
            {
                cardInPlayStatus = eCardInPlayStatus.Examinining;
                // The state is set before the comment plays because OnCardCommentDone may run
                // straight away and move the state on to MoveToPlacing.
                PlayCardComment(cardInPlay.card.Face);
            }
        }

        private void CheckArrivedAtPlacement()
        {
            if (cardInPlay?.lerper.Arrived == true)
            {
                // Incremented only after arrival, so OnCardCommentDone used the index of this
                // card's slot when choosing its marker.
                ++numCardsPlaced;
                cardInPlayStatus = eCardInPlayStatus.None;
                cardInPlay = null;
            }
        }


        /// <summary>
        /// A null story returns without calling the callback; removing the handler before adding it
        /// keeps it from being subscribed twice.
        /// </summary>
        private void PlayStory(Ink.Runtime.Story story, InteractionEnded callback)
        {
            if (story == null)
            {
                return;
            }

            var interaction = dataSO?.data?.conversationSO?.Interaction?.Get();
            if (interaction != null)
            {
                (interaction as Conversation).OnInteractionEnded -= callback;
                (interaction as Conversation).OnInteractionEnded += callback;
                (interaction as Conversation).SetStory(story);
                (interaction as Conversation).StartConversation(false);

                interaction.OnCustomStart();
            }
        }

        /// <summary>
        /// Detaches the handler so a later story does not call it again.
        /// </summary>
        private void ClearStory(InteractionEnded callback)
        {
            var interaction = dataSO?.data?.conversationSO?.Interaction?.Get();
            if (interaction != null)
            {
                (interaction as Conversation).OnInteractionEnded -= callback;
            }
        }

        private void PlayIntroStory()
        {
            if (dataSO?.IntroStory != null)
            {
                PlayStory(dataSO?.IntroStory, OnIntroStoryDone);
            }
        }

        public void OnIntroStoryDone(IInteraction interaction)
        {
            ClearStory(OnIntroStoryDone);
        }

        /// <summary>
        /// Ends either in PlayStory's callback or in a direct call, so the card always moves on.
        /// </summary>
        private void PlayCardComment(eTarotCard cardType)
        {
            Ink.Runtime.Story story = null;
            // When the card type has no one-shot comment, no story plays and OnCardCommentDone is
            // called directly.
            if (dataSO.GetOneShot(cardType, out story))
            {
                PlayStory(story, OnCardCommentDone);
            }
            else
            {
                OnCardCommentDone(null);
            }
        }

        public void OnCardCommentDone(IInteraction interaction)
        {
            ClearStory(OnCardCommentDone);

            // Nothing left to place, so the card is cleared and the state returns to None, where
            // ShouldPick ends the sequence.
            if (numCardsPlaced >= dataSO.data.cardDrawOrder.Count())
            {
                cardInPlay = null;
                cardInPlayStatus = eCardInPlayStatus.None;
                return;
            }
            else if (cardInPlay != null)
            {
                // The first card, with numCardsPlaced at 0, goes to boardPositionMarkers[0].
                cardInPlay.lerper.SetTarget(dataSO.data.boardPositionMarkers[numCardsPlaced], MoveStyle.OverTime, -1, -1);
                cardInPlayStatus = eCardInPlayStatus.MoveToPlacing;
            }
        }

        /// <summary>
        /// Gives each card a fan curve around its stacked position, with start and end times both
        /// zero; the Count-1-idx offset puts deck[0] highest, as BuildDeck stacked it.
        /// </summary>
        private void PrepDeckFanPosition()
        {
            Vector3 start;
            Vector3 mid;
            Vector3 end;

            GetDeckFanBezierPoints(out start, out mid, out end);

            float startTime = 0.0f;
            for (int idx = 0; idx < deck.Count; ++idx)
            {
                Vector3 offset = deck[idx].lerper.transform.up * (cardSeparation * (deck.Count - 1 - idx));
                Vector3 pos = dataSO.data.tempDeckMarker.position + offset;
                var bezier = new Vector3[3] { pos + start, pos + mid, pos + end };
                deck[idx].lerper.SetTargetBezier(bezier, startTime, startTime);
            }
        }

        /// <summary>
        /// The middle point lies 0.3 along the deck's forward direction, and the ends are that
        /// offset turned 45 degrees each way about world Y, forming the fan's arc.
        /// </summary>
        private void GetDeckFanBezierPoints(out Vector3 p0Offset, out Vector3 p1Offset, out Vector3 p2Offset)
        {
            p1Offset = deckOrientation * 0.3f;
            p0Offset = Quaternion.Euler(0, -45, 0) * p1Offset;
            p2Offset = Quaternion.Euler(0, 45, 0) * p1Offset;
        }

        /// <summary>
        /// Staggers the cards over one second of total time: with four cards postEnd runs 0.75,
        /// 0.5, 0.25 and 0 for idx 0 to 3, and each ease lasts three quarters of that, so deck[0]
        /// takes longest.
        /// </summary>
        private void DeckOpenFan()
        {
            Vector3 start;
            Vector3 mid;
            Vector3 end;

            GetDeckFanBezierPoints(out start, out mid, out end);

            float totalDuration = 1.0f;
            float startPerIteration = totalDuration / deck.Count;
            float additionalDelay = (1.0f - totalDuration) * 0.5f;
            float postStart = 0.0f;
            for (int idx = 0; idx < deck.Count; ++idx)
            {
                Vector3 offset = deck[idx].lerper.transform.up * (cardSeparation * idx);
                Vector3 pos = dataSO.data.tempDeckMarker.position + offset;
                var bezier = new Vector3[3] { pos + start, pos + mid, pos + end };
                float postEnd = startPerIteration * (deck.Count - 1 - idx) + additionalDelay;
                float easeDuration = (postEnd - postStart) * 0.75f;
                deck[idx].lerper.SetTargetBezier(bezier, postStart, postEnd, easeDuration);
            }

            // The intro story starts as soon as the fan animation is set off, not when it
            // finishes.
            PlayIntroStory();
        }

        /// <summary>
        /// Always reports RoundWin.
        /// </summary>
        private void EndSequence()
        {
            running = false;
            eEncounterStageResult result = eEncounterStageResult.RoundWin;
            Debug.LogFormat("Stage {0} ended with result {1}", name, result.ToString());
            FireSequenceResultCallback(result);
        }
    }
}
