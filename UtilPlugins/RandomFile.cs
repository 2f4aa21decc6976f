/*
 * Picks random entries from a configured folder and publishes their paths into the plugin's Store.
 * It refreshes on a timer and when an "Update" message arrives. Init reads the arguments and wires
 * both triggers only when the folder exists; both then lead into Update, which writes the rows and
 * commits.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

namespace UtilPlugins {
    using ThrottleLauncher.PluginFrameWork;
    public class RandomFile:DataSource {
        enum Messages { Update };        
        Timer timer=new Timer();
        string folder=null;
        string pattern=null;
        /// <summary>
        /// Refresh period in seconds; zero leaves the timer off.
        /// </summary>
        int every=0;
        /// <summary>
        /// How many rows Update fills, starting at row 0.
        /// </summary>
        int number=1;
        DirectoryInfo di=null;
        Random rnd=new Random();
        
        public override void Init(Dictionary<string,string> arguments){                        
            if(arguments.ContainsKey("folder")){
                folder=arguments["folder"];
                try{
                di=new DirectoryInfo(folder);
                if(di.Exists){
                    if(arguments.ContainsKey("updatetime")){
                        // The seconds are turned into milliseconds below, e.g. "30" gives an
                        // interval of 30000.
                        every=int.Parse(arguments["updatetime"]);
                    }
                    if(arguments.ContainsKey("pattern")){
                        pattern=arguments["pattern"];
                    }
                    if(arguments.ContainsKey("number")){
                        number=int.Parse(arguments["number"]);
                    }
                    if(every>0){
                        timer.Interval=every*1000;
                        timer.Enabled=true;
                        timer.Tick+=new EventHandler(timer_Tick);
                    }                    
                    // Fills the store once right away, so data is there before the first tick or
                    // message.
                    Update(true);
                    MessageReceived+=new RowPlugin.ThrottleMessage(RandomFile_MessageReceived);
                }
                }catch(Exception){
                }
            }                        
        }
        void RandomFile_MessageReceived(Dictionary<string, string> arguments) {
            string param=arguments["parameters"];
            // Drops the trailing character and splits at '(', so "update()" yields "update", which
            // the case-insensitive parse maps to Messages.Update.
            param=param.Substring(0,param.Length-1);
            string[] parts=param.Split('(');
            Messages method=(Messages)Enum.Parse(typeof(Messages),parts[0],true);
            switch (method) {
                case Messages.Update:
                    Update(true);
                    break;
                default: break;
            }
        }
        
        void timer_Tick(object sender, EventArgs e) {
            Update(true);            
        }                
        void Update(bool doCommit){
            if(di!=null && di.Exists){
                FileSystemInfo[] list=null;
                if(pattern==null){
                    // This returns directories as well as files, so either can be chosen.
                    list=di.GetFileSystemInfos();
                }else{
                    list=di.GetFileSystemInfos(pattern);
                }
                if(list!=null){
                    // With no matches the rows keep their earlier values, yet the commit below
                    // still runs.
                    if(list.Length>0){                        
                        for(int i=0;i<number;i++){
                            // Each row draws on its own, so the same entry can appear in several
                            // rows.
                            int r=rnd.Next(list.Length);
                            Store.Set(i,"FullName",list[r].FullName);
                            Store.Set(i,"Name",list[r].Name);
                        }
                    }
                }                
            }
            if(doCommit){
                Store.Commit();
            }                
        }
    }
}
