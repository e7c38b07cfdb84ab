/*
 * Appends the runtime type name of each command, one per line, to a text file in the game's files
 * folder. The file name is rebuilt from the local date on every access, so a new day writes to a
 * new file. ClearSessionLog deletes only the current day's file.
 */
using System;
using System.IO;
using Zenmetor.ContractKiller3.Game.Server;


namespace Assets.Scripts.Services.Network
{
    public class SessionWriter : global::Services.Service
    {

        public string FileName
        {
            get
            {
                return Path.Combine(AJavaTools.GameInfo.GetFilesPath(),
                                              DateTime.Now.Date.ToString("yyyy.MM.dd") + ".session.txt");
            }
        }

        public void WriteCommand(Cmd cmd)
        {

            try
            {
                string typeName = cmd.GetType().Name;
                StreamWriter writer;
                // Any failure here is caught below and dropped, so logging a command never throws
                // to the caller. This includes a null command or a file that cannot be opened.
                using (writer = GetSessionLog()) 
                {
                    writer.WriteLine(typeName);
                }
            }
            catch (Exception)
            {
            }
        }

        public void ClearSessionLog()
        {
            File.Delete(this.FileName);
        }

        private StreamWriter GetSessionLog()
        {
            if (!File.Exists(FileName))
            {
                return File.CreateText(FileName);
            }

            return File.AppendText(FileName);
        }
    }
}
