/*
 * Demo menu for a face driver that can also lip-sync from the microphone. Each OnGUI pass reads
 * the recorder state once and shows a single stop or progress button while playing, recording or
 * processing. Otherwise it lists each clip with a play button that uses its stored annotation and
 * a button that lip-syncs the clip live. After the clips come a microphone button and, once an
 * annotation is ready, a button to play it.
 */
using UnityEngine;

public class DemoApplRealtime : MonoBehaviour
{
	public LipsyncEvents[] lipsync;
	public FaceDriverFromMic m_driver;
	/// <summary>
	/// Clip waiting for its live lip-sync result; it is set by the Lipsync and Play button and
	/// cleared once played.
	/// </summary>
	private LipsyncEvents LipsyncAndPlayEvent;

	void    OnGUI()
    {
		int	x		=	10;
		int	y		=	10;
		int width	=	160;
		int height	=	100;

        if ( lipsync != null && m_driver != null )
        {
            LipsyncMicRecorder.State    state = m_driver.State;
            if ( m_driver.isPlaying )
            {
                if ( GUI.Button ( new Rect ( x, y, width, height ), "Stop Playback" ) )
                {
                    m_driver.Stop ();
                }
            }
            else if ( m_driver.isRecording )
            {
                if ( GUI.Button ( new Rect ( x, y, width, height ), "Stop Recording" ) )
                {
                    // The same Stop call ends recording as well as playback.
                    m_driver.Stop ();
                }
            }
            else if ( state == LipsyncMicRecorder.State.Processing )
            {
                string  str = LipsyncPlugin.GetProgressString ();
				if ( str != null && GUI.Button ( new Rect ( x, y, width, height ), str ) )
				{
					LipsyncPlugin.CancelLipsync ();
				}
			}
            else
            {
                foreach ( LipsyncEvents lip in lipsync )
                {
                    if ( GUI.Button ( new Rect ( x, y, width, height ), "Play " + lip.audioClip.name ) )
                    {
                        m_driver.Play ( lip.audioPlayer, lip.audioClip, lip.annoFile );
                    }
                    y += height + 2;

                    if ( GUI.Button ( new Rect ( x, y, width + 50, height ), "Lipsync and Play" + lip.audioClip.name ) )
                    {
                        LipsyncAndPlayEvent		=	lip;
						var recorder = m_driver.recorder;
						recorder.LipsyncAudioClip ( lip.audioClip );
					}
                    // Each clip takes two rows, so with the default 100-pixel height the entries
                    // are 204 pixels apart.
                    y += height + 2;
                }

                if ( GUI.Button ( new Rect ( x, y, width, height ), "Start Microphone Lipsync " ) )
                {
                    m_driver.StartMicrophone ();
                }
                y += height + 2;

                if ( LipsyncAndPlayEvent != null )
                {
                    // Logs on every OnGUI pass while a clip is pending, which can be several times
                    // per frame.
                    Debug.Log ( "Driver Has Anno " + (m_driver.recorder.Anno != null) );
                }

                if ( LipsyncAndPlayEvent != null
                        && m_driver.recorder.Anno != null
                            && GUI.Button ( new Rect ( x, y, width, height ), "Play Lipsyncd " + LipsyncAndPlayEvent.audioClip.name ) )
                {
                    LipsyncEvents	evt		=	LipsyncAndPlayEvent;
                    m_driver.Play ( evt.audioPlayer, evt.audioClip, m_driver.Anno );
                    // Clearing the pending clip hides this button until another live lip-sync is
                    // started.
                    LipsyncAndPlayEvent			=	null;
                }
                else if ( m_driver.LipsyncAudioAfterRecording && m_driver.hasAnno
                            && GUI.Button ( new Rect ( x, y, width, height ), "Replay Recording" ) )
                {
                    m_driver.playAnno ();
                }
            }
        }
    }
}
