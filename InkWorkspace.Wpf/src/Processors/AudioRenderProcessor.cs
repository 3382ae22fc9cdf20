/*
 * Records whatever the system plays, through WASAPI loopback, into a WAV file via NAudio.
 * Initialize creates the file and wires the capture events to a writer. Start begins recording and
 * stamps the start time. Stop requests the end and returns the shared CapturedMediaInfo, while the
 * writer and capture are disposed in the RecordingStopped handler.
 */
using System;
using System.Threading.Tasks;
using InkWorkspace.Wpf.Enums;
using InkWorkspace.Wpf.Factories;
using InkWorkspace.Wpf.Models;
using NAudio.CoreAudioApi;
using NAudio.Wave;

namespace InkWorkspace.Wpf.Processors
{
    public class AudioRenderProcessor
    {
        private readonly CapturedMediaInfo _capturedMediaInfo;
        private WasapiLoopbackCapture _wasapiLoopbackCapture;
        private WaveFileWriter _waveFileWriter;
        private bool _isInitialized;

        public AudioRenderProcessor()
        {
            _capturedMediaInfo = new CapturedMediaInfo
            {
                CapturedMediaType = CapturedMediaType.SystemAudio
            };
        }

        public async Task<bool> Initialize()
        {
            try
            {
                _capturedMediaInfo.StorageFile = await MediaFileFactory.Create(_capturedMediaInfo.CapturedMediaType);
                _wasapiLoopbackCapture = new WasapiLoopbackCapture();
                // The writer uses the loopback capture's own format, so the WAV header describes
                // the samples exactly as they arrive.
                _waveFileWriter = new WaveFileWriter(_capturedMediaInfo.StorageFile.Path, _wasapiLoopbackCapture.WaveFormat);
                _wasapiLoopbackCapture.DataAvailable += (s, a) =>
                {
                    // Only the first BytesRecorded bytes of the buffer hold new audio, so only
                    // those are written.
                    _waveFileWriter.Write(a.Buffer, 0, a.BytesRecorded);
                };
                _wasapiLoopbackCapture.RecordingStopped += (s, a) =>
                {
                    // Disposing the writer completes the WAV file, and the capture is released
                    // after it.
                    _waveFileWriter.Dispose();
                    _waveFileWriter = null;
                    _wasapiLoopbackCapture.Dispose();
                };
            }
            catch
            {
                return false;
            }
            _isInitialized = true;
            return true;
        }

        public void Start()
        {
            if (!_isInitialized)
            {
                return;
            }
            _wasapiLoopbackCapture.StartRecording();
            _capturedMediaInfo.StartDateTime = DateTimeOffset.Now;
        }

        public CapturedMediaInfo Stop()
        {
            if (!_isInitialized || _wasapiLoopbackCapture == null)
            {
                return null;
            }
            _wasapiLoopbackCapture.StopRecording();
            return _capturedMediaInfo;
        }
    }
}
