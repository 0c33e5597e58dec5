/*
 * Keeps the game camera framed on the pens still in play and hands the turn on once every pen has
 * come to rest. Each physics step reads and writes the shared GameModel singleton: while
 * MonitorPenMovement is set, it waits until all pens stop, sends the pen transforms to the server
 * if the local player just moved, then picks the next player who has not failed. Afterwards it
 * centres the camera on the box around all pens that have not failed.
 */
using UnityEngine;
using System.Collections;
using Sfs2X.Requests;
using Sfs2X.Entities.Data;
using System.Collections.Generic;

public enum PlayerTypes { LOCALPLAYER, ONLINEPLAYER, CPU }

public enum ScreenList
{
    HOME,
    HC_PENSELECTION,
    HH_PENSELECTION,
    PLAY_ONLINE,
    PEN_PURCHASE,
    COIN_PURCHASE,
    MESSAGE_BOARD,
    GAME_SCREEN,
    HELP,
    SETTING,
    PROGRESSBAR,
    FAKE_PROGRESS,
    CONNECTING_TO_SERVER,
    CONNECTION_FAILED,
    CONNECTION_LOST,
    ENTER_USER_NAME,
    UNABLE_TO_JOIN_LOBBY,
    MAIN_LOBBY,
    WAITING_FOR_INVITEE_RESPONSE,
    GOT_INVITATION,
    INVITATION_CANCELLED,
    INVITATION_DECLINED,
    OPPONENT_QUIT
}

public class UpdateFrame : MonoBehaviour {

    /// <summary>
    /// Set in FixedUpdate from GameModel on each step while monitoring is on, and left unchanged
    /// once monitoring stops.
    /// </summary>
    public static bool AllPenStoppedMovement;
    public GameObject PlayerTurnText;
    /// <summary>
    /// Must be set to true elsewhere after a shot, or the turn never advances; FixedUpdate clears
    /// it once the turn has passed.
    /// </summary>
    public static bool MonitorPenMovement = false;
    
    /// <summary>
    /// Fits the camera viewport to the ratio scale: below 1 it keeps full width and centres a
    /// shorter strip vertically, otherwise it keeps full height and centres a narrower strip
    /// horizontally.
    /// </summary>
    void Start()
    {
        AudioListener.volume = 1;
        float h = (float)Screen.width / (float)Screen.height;

        float aspect = (float)Screen.width / (float)Screen.height;

        float scale = aspect / h;

        Camera cam = GetComponent<Camera>();
        if (scale < 1)
        {
            Rect rect = cam.rect;

            rect.width = 1.0f;
            rect.height = scale;
            rect.x = 0;
            // For example, a scale of 0.8 gives a height of 0.8 and a y of 0.1, leaving equal
            // bands above and below.
            rect.y = (1.0f - scale) / 2.0f;

            cam.rect = rect;
        }
        else
        {
            float scalewidth = 1.0f / scale;

            Rect rect = cam.rect;

            rect.width = scalewidth;
            rect.height = 1.0f;
            rect.x = (1.0f - scalewidth) / 2.0f;
            rect.y = 0;

            cam.rect = rect;
        }

    }
    /// <summary>
    /// Called by name through iTween's oncomplete once the turn text fade finishes, so the text
    /// clears after the animation.
    /// </summary>
    void SwitchToTitleScreen()
    {
        PlayerTurnText.guiText.text = string.Empty;
    }

    /// <summary>
    /// Runs as a coroutine so the CPU shot comes one second after its turn starts.
    /// </summary>
    public IEnumerator ApplyForceByAI()
    {
        yield return new WaitForSeconds(1f);
        GameModel.getInstance().ApplyForceByAI();
    }
	void FixedUpdate () {
        if (GameModel.getInstance().Players.Count == 0)
            return;
        // A kinematic current pen is taken to mean it is waiting for a shot, so the aim mark is
        // shown on that step.
        if (GameModel.getInstance().CurrentPlayerPen.rigidbody.isKinematic)
        {
            GameModel gamemodel = this.gameObject.GetComponent<GameModel>();
            gamemodel.ShowCircularMark();
        }
        if (UpdateFrame.MonitorPenMovement)
        {
            UpdateFrame.AllPenStoppedMovement = GameModel.getInstance().HasEveryPenStoppedMoving();
            if (UpdateFrame.AllPenStoppedMovement)
            {
                if (ConnectionManager.getInstance().smartFox.IsConnected)
                {
                    if (ConnectionManager.getInstance().guiScript.CurrentScreen == ScreenList.GAME_SCREEN || ConnectionManager.getInstance().guiScript.CurrentScreen == ScreenList.MESSAGE_BOARD)
                    {
                        // Only the player who made the move sends the final pen positions, so the
                        // opponent can take them up.
                        if (GameModel.getInstance().CurrentPlayer.PlayerType == PlayerTypes.LOCALPLAYER)
                        {
                            print("Sending 2");
                            ISFSObject obj = new SFSObject();
                            obj.PutUtfStringArray("PenDetails", ConnectionManager.getInstance().PenTransformDetails.ToArray());
                            ConnectionManager.getInstance().smartFox.Send(new ObjectMessageRequest(obj));
                        }
                    }
                }

                UpdateFrame.MonitorPenMovement = false;
                int safetyCounter = 0;

                // Moves to the next seat and wraps around; with 3 players, seat 2 goes to 3 and
                // then to 0.
                GameModel.getInstance().CurrentPlayerNumber++;
                GameModel.getInstance().CurrentPlayerNumber = GameModel.getInstance().CurrentPlayerNumber % GameModel.getInstance().Players.Count;

                // Skips players who have failed, at most four more times, so the loop ends even
                // when every player has failed.
                while (safetyCounter < 4 && GameModel.getInstance().FailedPlayers.FindIndex(s => s.Id == GameModel.getInstance().CurrentPlayer.Id) > -1)
                {
                    GameModel.getInstance().CurrentPlayerNumber++;
                    GameModel.getInstance().CurrentPlayerNumber = GameModel.getInstance().CurrentPlayerNumber % GameModel.getInstance().Players.Count;
                    safetyCounter++;
                }

                // Checked again because the loop can stop on a failed player; in that case nobody
                // is given the next turn.
                if (GameModel.getInstance().FailedPlayers.FindIndex(s => s.Id == GameModel.getInstance().CurrentPlayer.Id) < 0)
                {
                    GameModel.getInstance().UserCanGiveForce = true;
                    GameModel.getInstance().CurrentPlayerPen = null;
                    if (GameModel.getInstance().CurrentPlayer.PlayerType != PlayerTypes.CPU)
                    {
                        PlayerTurnText.guiText.text = GameModel.getInstance().CurrentPlayer.Name + " turn";
                        iTween.FadeFrom(PlayerTurnText, iTween.Hash("alpha", 0, "time", 1.6, "delay", 0, "oncomplete", "SwitchToTitleScreen", "oncompletetarget", this.gameObject));
                    }
                    // The AI shoots only while no player has failed.
                    if (GameModel.getInstance().CurrentPlayer.PlayerType == PlayerTypes.CPU && GameModel.getInstance().FailedPlayers.Count < 1)
                       StartCoroutine(ApplyForceByAI());
                }
            }
        }
        // Large sentinel values, so the first pen that has not failed replaces all four bounds.
        float maxX = -2000000, maxY = -2000000;
        float minX = 2000000, minY = 2000000;
        foreach (Player currentPlayer in GameModel.getInstance().Players)
        {
            if (GameModel.getInstance().FailedPlayers.FindIndex(s => s.Id == currentPlayer.Id) > -1)
            {
                continue;
            }
            // Each pen's GameObject is looked up by its player Id as its name.
            Transform trans = GameObject.Find(currentPlayer.Id.ToString()).transform;

            if (trans.collider.bounds.max.x > maxX)
                maxX = trans.collider.bounds.max.x;

            if (trans.collider.bounds.max.y > maxY)
                maxY = trans.collider.bounds.max.y;

            if (trans.collider.bounds.min.x < minX)
                minX = trans.collider.bounds.min.x;

            if (trans.collider.bounds.min.y < minY)
                minY = trans.collider.bounds.min.y;

        }

        // The 10-unit padding is added on both sides, so the midpoint stays the same; bounds of 0
        // to 100 become -10 to 110 with a midpoint of 50.
        Vector2 pos = GetMidPoint(minX - 10, minY - 10, maxX + 10, maxY + 10);
        // The camera is moved only on x and y, keeping its depth.
        if (GameModel.getInstance().FailedPlayers.Count != GameModel.getInstance().Players.Count)
        {
            this.gameObject.transform.position = new Vector3(pos.x, pos.y, this.gameObject.transform.position.z);
        }
	}
    Vector2 GetMidPoint(float x1, float y1, float x2, float y2)
    {
        return new Vector2((x1 + x2) / 2, (y1 + y2) / 2);
    }
}
