/*
 * Shows loading and download progress by rewriting the text of a sibling CGuiTextComponent every
 * frame from DownloadManager's state. A static error message takes precedence over everything
 * else. Otherwise the live instance's ActState picks a localized string, filled with progress
 * numbers where the state has them. With no instance, the static HD flags choose a closing
 * message.
 */
using System;
using UnityEngine;

[RequireComponent (typeof (CGuiTextComponent))] 
public class DownloadManagerDisplay : MonoBehaviour
{
    /// <summary>
    /// Cached in Awake; stays null when the component is missing, which Update checks before
    /// writing.
    /// </summary>
    private CGuiTextComponent m_Text;

    public void Awake()
    {
        m_Text = GetComponent<CGuiTextComponent>();
        // Destroy(this) removes only this component and is deferred to the end of the frame, so
        // Update still guards against a null text.
        if(m_Text == null)
        {
            CDralaviaDebug.LogWarning("DownloadManagerDisplay-Component needs CGuiTextComponent!");
            Destroy(this);
        }
    }

    public void Update()
    {
        if (m_Text != null)
        {
            // Checked before the instance because ErrorMessage is static, so an error replaces any
            // progress text and still shows when no instance exists.
            if (!String.IsNullOrEmpty(DownloadManager.ErrorMessage))
            {
                m_Text.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(StringTableIndices.LOCID_LOCDISPLAY_SPECIFIER_ID, DownloadManager.ErrorMessage);
            }
            else if (DownloadManager.instance != null)
            {
                if (DownloadManager.instance.ActState == DownloadManager.DownloadState.Init)
                {
                    m_Text.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(StringTableIndices.LOCID_LOADING_INIT);
                }
                else if (DownloadManager.instance.ActState == DownloadManager.DownloadState.CheckFiles)
                {
                    m_Text.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(StringTableIndices.LOCID_LOADING_CHECK);
                }
                else if (DownloadManager.instance.ActState == DownloadManager.DownloadState.WaitForCheckFiles)
                {
                    // Shows how far the file check has come as the current count against
                    // CheckProgress.Num.
                    m_Text.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(StringTableIndices.LOCID_LOADING_CHECK_PERCENTAGE,
                                                                                DownloadManager.instance.CheckProgress.Current,
                                                                                DownloadManager.instance.CheckProgress.Num);
                }
                else if (DownloadManager.instance.ActState == DownloadManager.DownloadState.DownloadInit ||
                         DownloadManager.instance.ActState == DownloadManager.DownloadState.DownloadFile)
                {
                    // The shown position is one past the finished downloads, and the total adds
                    // ListLength to them: with DownloadedCount 2 and ListLength 3 this gives 3 of
                    // 5. LastPercent 0.456 becomes 46.
                    m_Text.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(StringTableIndices.LOCID_LOADING_DOWNLOAD,
                                                                                DownloadManager.instance.DownloadedCount + 1,
                                                                                DownloadManager.instance.ListLength + DownloadManager.instance.DownloadedCount,
                                                                                Mathf.Round(DownloadManager.instance.LastPercent * 100));
                }
                else if (DownloadManager.instance.ActState == DownloadManager.DownloadState.WaitForUnpacking)
                {
                    // Uses the same position and total as the download step, but the percentage
                    // comes from UnpackProgress instead of LastPercent.
                    m_Text.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(StringTableIndices.LOCID_LOADING_UNPACK,
                                                                                DownloadManager.instance.DownloadedCount + 1,
                                                                                DownloadManager.instance.ListLength + DownloadManager.instance.DownloadedCount,
                                                                                Mathf.Round(DownloadManager.instance.UnpackProgress.Percentage * 100));
                }
                else if (DownloadManager.instance.ActState == DownloadManager.DownloadState.DownloadedAll)
                {
                    m_Text.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(StringTableIndices.LOCID_LOADING_FINISH);
                }
                else
                {
                    // Any other state shows this fixed placeholder.
                    m_Text.Text = "...";
                }
            }
            else
            {
                // Reached only when neither an error nor a live instance exists, so the text
                // depends on the static HD flags alone.
                if (DownloadManager.HDModeIsOn)
                {
                    if (DownloadManager.HDDownloadFinished)
                    {
                        m_Text.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(StringTableIndices.LOCID_LOADING_FINISH_BLACKENVIRONMENT);
                    }
                    else
                    {
                        m_Text.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(StringTableIndices.LOCID_LOADING_BLACKENVIRONMENT);
                    }
                }
                else
                {
                    if (DownloadManager.HDDownloadFinished)
                    {
                        m_Text.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(StringTableIndices.LOCID_LOADING_FINISH_NO_DOWNLOAD);
                    }
                    else
                    {
                        m_Text.Text = ("--");
                    }
                }
            }
        }
    }
}
