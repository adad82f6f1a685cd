using System;
using System.IO;
using System.Collections.Generic;
using System.Text;

namespace HL7MSG
{
    /// <summary>
    /// Hot-folder server that turns each new file matching the filter into one or more message
    /// connections.
    /// </summary>
    class FileServer : IServer
    {
        #region Data Members
        /// <summary>
        /// Queue&lt;T&gt; is not thread-safe. Watcher events arrive on pool threads while
        /// WaitForConnection dequeues, so both take its lock.
        /// </summary>
        Queue<string> _files = new Queue<string>();
        FileSystemWatcher _Watcher;

        string _CurrFilename;
        StreamReader _CurrStream;
        private bool _IsXml;

        private string _MessStart = "";

        private XMessage _xMess = null;
        #endregion


        #region Functions
        public FileServer(string path, string filter, string flavourLocation, string msgVers, string SegmentSeparator)
        {
            try
            {
                _xMess = new XMessage(flavourLocation, msgVers, Path.Combine(flavourLocation,"hl7types.xml"), SegmentSeparator);

                _Watcher = new FileSystemWatcher();
                _Watcher.Path = path;
                _Watcher.Filter = filter;
                // Only Created is watched, so files already in the folder at start are not picked
                // up.
                _Watcher.Created += new FileSystemEventHandler(OnCreated);
            }
            catch (Exception ex)
            {
                // If construction fails, _Watcher may be null and StartListening will then throw.
                Logger.Error("", ex, 2);
            }
        }

        void OnCreated(object sender, FileSystemEventArgs e)
        {
            lock (_files) { _files.Enqueue(e.FullPath); }
        }

        public void StartListening(int SendTimeout, int ReceiveTimeout)
        {
            _Watcher.EnableRaisingEvents = true;
        }
        public void StopListening()
        {
            _Watcher.EnableRaisingEvents = false;
        }

        
        public IServerConnection WaitForConnection()
        {
            
            if (_CurrStream == null)
            {
                lock (_files) { _CurrFilename = _files.Count > 0 ? _files.Dequeue() : null; }
                if (_CurrFilename != null)
                {
                    // Encoding.Default with BOM detection means files with a BOM are read using
                    // the BOM's encoding. A file its writer still holds open goes back into the
                    // queue and is tried again on a later call.
                    try
                    {
                        _CurrStream = new StreamReader(_CurrFilename, Encoding.Default, true);
                    }
                    catch (IOException) when (File.Exists(_CurrFilename))
                    {
                        lock (_files) { _files.Enqueue(_CurrFilename); }
                        return null;
                    }

                    char[] buffer = new char[4];
                    // The first four characters are treated as the message header, for example
                    // "MSH|". When one file holds several messages, a repeat of those characters
                    // marks where the next one starts. A shorter file gives a shorter header.
                    _MessStart = new string(buffer, 0, _CurrStream.Read(buffer, 0, 4));
                    // Any '<' in those four characters marks the file as XML. XML files are never
                    // split and are always read as a single message.
                    _IsXml = _MessStart.Contains("<");

                    return GetMessageConnection();
                }
                else
                {
                    return null;
                }
            }

            return GetMessageConnection();
        }

        IServerConnection GetMessageConnection()
        {
            string text = "";
            
            string totalText = _MessStart;
            
            char[] buff = new char[1];
            while (true)
            {
                // Each loop step adds one character, so the four-character window checks every
                // position in the file; at the end of the file nothing is added.
                text += new string(buff, 0, _CurrStream.Read(buff, 0, 1));
                if (text.Length >= 4 || _CurrStream.EndOfStream)
                {
                    if (_CurrStream.EndOfStream)
                    {
                        totalText += text;
                        _CurrStream.Close();
                        _CurrStream.Dispose();
                        _CurrStream = null;
                        // The whole file has been read, so the file is deleted after the stream is
                        // closed. A delete failure is only logged.
                        _IsXml = false;
                        try
                        {
                            File.Delete(_CurrFilename);
                        }
                        catch (Exception ex)
                        {
                            Logger.Error("", ex, 4);
                        }
                        return new FileServerConnection(_CurrFilename, totalText, _xMess);
                    }
                    else if (!_IsXml && text.Substring(text.Length - 4, 4) == _MessStart)
                        break;
                }
            }
            // Removes the header copy that starts the next message; the stream is kept open so the
            // next call can continue from there.
            totalText += text.Substring(0, text.Length - 4);

            return new FileServerConnection(_CurrFilename, totalText, _xMess);
        }
        #endregion
    }
}
