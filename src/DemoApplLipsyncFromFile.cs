/*
 * Runs lip-sync analysis on an audio file picked from disk, then plays the file with the result.
 * OnGUI works as a state machine: during playback it shows a stop button, and during analysis a
 * progress button that cancels it. On the first pass after the analysis ends it collects the
 * annotation text, and otherwise it offers file selection, analysis and playback. The annotation
 * is discarded whenever the file or the smoothness setting changes, so playback uses a result made
 * for the current inputs.
 */
using UnityEngine;

public class DemoApplLipsyncFromFile : MonoBehaviour
{
	public FaceDriverExternalPlayer m_driver;
    public bool TESTMODE = false;
	public LipsyncEvents[] lipsync;
    public LipsyncPlugin.LipsyncSmooth smoothness;

    /// <summary>
    /// Smoothness of the last started analysis, compared on each pass with the inspector value.
    /// </summary>
    private LipsyncPlugin.LipsyncSmooth lastSmoothParam = 0;

    private string  audioFile = "";
    private string  annoData = "";
    private bool    m_bWaitForLipsync = false;

	void    OnGUI()
	{
        int     x = 10;
        int     y = 10;
        int     width = 160;
        int     height = 100;


        if( m_driver == null )
        {
            return;
        }

        if( TESTMODE )
        {
            OnTestModeGUI();
        }

        if( m_driver.isPlaying )
        {
            if ( GUI.Button(new Rect(x, y, width, height), "Stop Playback"))
            {
                m_driver.Stop();
            }
        }
        else if( LipsyncPlugin.IsLipsyncing() )
        {
            string  str = LipsyncPlugin.GetProgressString();
            // No button is drawn in a pass where the plugin has no progress text.
            if( str != null && GUI.Button(new Rect(x, y, width, height), str ) )
            {
                LipsyncPlugin.CancelLipsync();
                m_bWaitForLipsync = false;
            }
        }
        else if ( m_bWaitForLipsync && (false == LipsyncPlugin.IsLipsyncing()) )
        {
            // The flag is cleared before fetching, so the result is read once, and nothing is
            // drawn in this pass.
            m_bWaitForLipsync = false;
            annoData = LipsyncPlugin.GetLipsyncAnnoResult();
            
        }
        else
        {
            if( GUI.Button(new Rect(x, y, width, height), "Select Audio file... " ) )
            {
                string tmp = "";
                LipsyncPluginW32.SelectDiskAudioFile(ref tmp);

                // A path different from the current one, even an empty one, replaces it and
                // discards the old annotation.
                if( tmp != audioFile)
                {
                    annoData = "";
                    audioFile = tmp;
                }
            }
            else
            {
                y += height + 2;
                // lastSmoothParam changes only when an analysis starts, so after smoothness is
                // edited, annoData is cleared on every pass until the next analysis.
                if( lastSmoothParam != smoothness)
                {
                    annoData = "";
                }

                // Short-circuiting keeps GUI.Button from being called, and so from drawing, unless
                // a file is chosen and no annotation exists yet.
                if( audioFile.Length > 0 && annoData.Length == 0 
                        && GUI.Button(new Rect(x, y, width, height), "Start Lipsync " ) )
                {
                    string filepath = "" + audioFile;
                    LipsyncPlugin.Smoothness = smoothness;
                    LipsyncPlugin.StartLipsync(filepath);

                    lastSmoothParam = smoothness;
                    // Routes later passes into the progress branch and then into the branch that
                    // fetches the result.
                    m_bWaitForLipsync = true;
                }
                else if( annoData.Length > 0 && audioFile.Length > 0
                                && GUI.Button(new Rect(x, y, width, height), "Start Playback" ) )
                {
                    m_driver.PlayExternal(audioFile, annoData);
                }
            }
        }
    }

    void    OnTestModeGUI()
    {
        int     x = 10;
        int     y = 10;
        int     width = 160;
        int     height = 100;

        if( lipsync != null && m_driver != null)
        {
            if( m_driver.isPlaying )
            {
                if( GUI.Button(new Rect(x, y, width, height), "Stop Playback"))
                {
                    m_driver.Stop();
                }
            }
            else
            {
                foreach ( LipsyncEvents lip in lipsync)
                {
                    if( GUI.Button(new Rect(x, y, width, height), "Lipsync " + lip.audioClip.name))
                    {
                        m_driver.Play( lip.audioPlayer, lip.audioClip, lip.annoFile);
                    }
                    y += height + 2;
                }
            }
        }
    }

    public void PlayAudio( int idx )
    {
        // Out-of-range indices are ignored, and the clip plays alone without lip-sync.
        if( idx >=0 && idx < lipsync.Length)
        {
            lipsync[idx].audioPlayer.PlayOneShot(lipsync[idx].audioClip);
        }
    }
}
