/*
 * Choices for the file browser mode, save or load, and for the screen orientation.
 */
using Debug = UnityEngine.Debug;
using UnityEngine;
using UnityEngine.UI;

namespace GracesGames.SimpleFileBrowser.Scripts
{
    public enum FileBrowserMode
    {
        Save,
        Load
    };

    public enum ViewMode
    {
        Landscape,
        Portrait,
    }
}
