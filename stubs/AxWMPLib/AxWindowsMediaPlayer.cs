// Stand-in for Windows Media Player's ActiveX control (AxWMPLib.AxWindowsMediaPlayer with WMPLib.IWMPControls,
// made from the COM type library on Windows; no registry serves it): plays the file named by URL through NAudio.
using System;
using System.Windows.Forms;
using NAudio.Wave;
using WMPLib;

namespace WMPLib
{
    public interface IWMPControls
    {
        /// <summary>Position in seconds.</summary>
        double currentPosition { get; set; }

        void play();

        void stop();
    }
}

namespace AxWMPLib
{
    public class AxWindowsMediaPlayer : Control, IWMPControls
    {
        private readonly object sync = new object();
        private string url;
        private AudioFileReader reader;
        private WaveOutEvent output;

        /// <summary>The file to play; setting another one closes the current one.</summary>
        public string URL
        {
            get => url;
            set
            {
                lock (sync)
                {
                    Release();
                    url = value;
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        reader = new AudioFileReader(value);
                        output = new WaveOutEvent();
                        output.Init(reader);
                    }
                }
            }
        }

        public IWMPControls Ctlcontrols => this;

        double IWMPControls.currentPosition
        {
            get { lock (sync) { return reader?.CurrentTime.TotalSeconds ?? 0; } }
            set { lock (sync) { if (reader != null) reader.CurrentTime = TimeSpan.FromSeconds(Math.Max(0, value)); } }
        }

        void IWMPControls.play()
        {
            lock (sync) { output?.Play(); }
        }

        /// <summary>Stops and goes back to the start, as the player does.</summary>
        void IWMPControls.stop()
        {
            lock (sync)
            {
                output?.Stop();
                if (reader != null) reader.Position = 0;
            }
        }

        private void Release()
        {
            output?.Dispose();
            reader?.Dispose();
            output = null;
            reader = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                lock (sync) { Release(); }
            }
            base.Dispose(disposing);
        }
    }
}
