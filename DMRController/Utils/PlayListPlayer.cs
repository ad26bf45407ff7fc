using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using DMCStack.Common;
using DMCStack.MediaRenderer;
using DMCStack.MediaServerAggregation;
using DMCStack.Utils;
using MiniController.Utils;

namespace DMRController.Utils
{
    /// <summary>
    /// The mini controller's play list on its renderer, apart from the window: the list file that
    /// the main program writes (&lt;data&gt;DMRPLAYLIST\&lt;uuid&gt;.xml), the renderer found by its
    /// UDN, and play, pause, stop, step, repeat and shuffle on it. When a track that was playing
    /// stops by itself, the next one follows the repeat and shuffle modes.
    /// </summary>
    public class PlayListPlayer : IRendererManagerCallback
    {
        private readonly object sync = new object();
        private readonly Random random = new Random();
        private readonly RendererManager rendererManager = new RendererManager();
        private bool playing = false;

        public PlayListPlayer(string uuid)
        {
            Uuid = uuid;
            Items = new List<LibraryContainer>();
            Current = -1;
            Repeat = RepeatStateEnum.NONE;
        }

        /// <summary>The renderer's UDN without "uuid:", as the main program passes it.</summary>
        public string Uuid { get; private set; }
        public Renderer Renderer { get; private set; }
        public List<LibraryContainer> Items { get; private set; }
        /// <summary>Index of the track handed to the renderer last; -1 before the first.</summary>
        public int Current { get; private set; }
        public RepeatStateEnum Repeat { get; set; }
        public bool Shuffle { get; set; }

        /// <summary>The renderer's state changes (on its polling thread), after the player acted on them.</summary>
        public event StateChangedDelegate StateChanged;

        /// <summary>The window title the main program looks for: MiniController_&lt;nickname&gt;_uuid:&lt;uuid&gt;.</summary>
        public string Title
        {
            get { return "MiniController_" + RendererListManager.Instance.GetRendererItem("uuid:" + Uuid) + "_uuid:" + Uuid; }
        }

        public string PlayListFile
        {
            get { return UserSettings.Instance.UserApplicationDirectory + "DMRPLAYLIST\\" + Uuid + ".xml"; }
        }

        /// <summary>Reads the list file again (no file or a broken one gives an empty list).</summary>
        public void Load()
        {
            List<LibraryContainer> items = new List<LibraryContainer>();
            try
            {
                if (File.Exists(PlayListFile))
                {
                    using (FileStream stream = new FileStream(PlayListFile, FileMode.Open, FileAccess.Read))
                        items = ((LibraryCollection)new XmlSerializer(typeof(LibraryCollection)).Deserialize(stream)).Items;
                }
            }
            catch (InvalidOperationException e)
            {
                FileLogger.Instance.Log(LogLevel.Error, "MiniController play list : " + e.Message);
            }
            lock (sync)
                Items = items;
        }

        /// <summary>Searches the renderers; the one with this UDN plays the list from its first track.</summary>
        public void FindRenderer()
        {
            rendererManager.Observers.Add(this);
            rendererManager.FindRenderers();
        }

        public void RendererAdded(Renderer renderer)
        {
            if (Renderer != null || renderer.UniqueDeviceName != "uuid:" + Uuid)
                return;
            Renderer = renderer;
            renderer.StateChanged += Renderer_StateChanged;
            PlayAt(0);
        }

        public void RendererRemoved(Renderer renderer)
        {
        }

        public void RendererSearchComplete()
        {
            if (Renderer == null)
                FileLogger.Instance.Log(LogLevel.Error, "MiniController : renderer not found, uuid:" + Uuid);
        }

        /// <summary>Hands the track to the renderer and starts it; false when there is no such track or the renderer refuses.</summary>
        public bool PlayAt(int index)
        {
            lock (sync)
            {
                if (index < 0 || index >= Items.Count)
                    return false;
                playing = false;
                if (!Do(() => Renderer.Play(new PlayListItem(Items[index], index))))
                    return false;
                Current = index;
                return playing = true;
            }
        }

        /// <summary>Resumes the current track, or starts the list when none was played yet.</summary>
        public bool Play()
        {
            lock (sync)
            {
                if (Current < 0)
                    return PlayAt(0);
                return playing = Do(() => Renderer.Play());
            }
        }

        public bool Pause()
        {
            return Do(() => Renderer.Pause());
        }

        public bool Stop()
        {
            lock (sync)
            {
                playing = false;
                return Do(() => Renderer.Stop(null));
            }
        }

        /// <summary>
        /// The next (1) or previous (-1) track, a random one when shuffling; past either end it
        /// wraps round only when repeating all.
        /// </summary>
        public bool Step(int step)
        {
            lock (sync)
            {
                int next = Shuffle ? random.Next(Items.Count) : Current + step;
                if (Repeat == RepeatStateEnum.ALL && Items.Count > 0)
                    next = (next + Items.Count) % Items.Count;
                return PlayAt(next);
            }
        }

        public bool SetMute(bool mute)
        {
            return Do(() => Renderer.SetMute(mute));
        }

        public void Close()
        {
            rendererManager.Observers.Remove(this);
            if (Renderer != null)
                Renderer.StateChanged -= Renderer_StateChanged;
        }

        private bool Do(Action action)
        {
            lock (sync)
            {
                if (Renderer == null)
                    return false;
                try
                {
                    action();
                    return true;
                }
                catch (StandardErrorException e)
                {
                    FileLogger.Instance.Log(LogLevel.Error, "MiniController : " + e.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// A STOPPED report while a track plays ends that track, once the renderer confirms it (the
        /// report may have been read before the last Play).
        /// </summary>
        private void Renderer_StateChanged(string name, string value)
        {
            if (name == "TransportState" && value == "STOPPED")
            {
                lock (sync)
                {
                    PlayState state = PlayState.PLAYING;
                    if (playing && Do(() => state = Renderer.GetCurrentState()) && state == PlayState.STOPPED)
                    {
                        if (Repeat == RepeatStateEnum.SINGLE)
                            PlayAt(Current);
                        else if (!Step(1))
                            playing = false;
                    }
                }
            }
            StateChangedDelegate handler = StateChanged;
            if (handler != null)
                handler(name, value);
        }
    }
}
