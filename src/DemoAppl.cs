/*
 * Draws an immediate-mode menu that plays prebuilt lip-sync annotations: while the face driver
 * plays it shows one stop button, otherwise one button per configured clip, and a click hands that
 * clip's audio source, clip and annotation asset to the driver.
 */
using UnityEngine;

public class DemoAppl : MonoBehaviour
{
	public LipsyncEvents[] lipsync;
	public FaceDriver m_driver;

	void    OnGUI()
	{
        int     x = 10;
        int     y = 10;
        int     width = 160;
        int     height = 100;

        // Nothing is drawn until both the clip list and the driver are assigned.
        if ( lipsync != null && m_driver != null )
        {
            if( m_driver.isPlaying )
            {
                if ( GUI.Button(new Rect(x, y, width, height), "Stop Playback"))
                {
                    m_driver.Stop();
                }
            }
            else
            {
                foreach( LipsyncEvents lip in lipsync)
                {
                    if( GUI.Button( new Rect(x, y, width, height), "Lipsync " + lip.audioClip.name))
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
        // Out-of-range indices are ignored, and this plays the sound alone, with no lip-sync.
        if( idx >=0 && idx < lipsync.Length)
        {
            lipsync[idx].audioPlayer.PlayOneShot(lipsync[idx].audioClip);
        }
    }
}

[System.Serializable]
public class LipsyncEvents
{
    public AudioSource audioPlayer;
    public AudioClip audioClip;
    public TextAsset annoFile;
}
