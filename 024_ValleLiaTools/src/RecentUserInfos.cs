/*
 * Keeps a history of RecentUserInfo records as codes, each the Base64 form of a UTF-8 CSV line of
 * 15 fields; CreateCode and CreateInfo convert between the two forms. Add merges a new record into
 * the last entry when the twelve identifying fields match, and appends it otherwise. Load and Save
 * persist the codes through a SettingsProvider under a count key and indexed keys.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;

namespace ValleLia.Tools
{
    public class RecentUserInfos
    {
        /// <summary>
        /// Codes in insertion order; the last one is the only one Add ever merges into.
        /// </summary>
        List<string> codes;

        public RecentUserInfos()
        {
            this.codes = new List<string>();
        }

        public int Count
        {
            get
            {
                int ret_var = this.codes.Count;
                GC.KeepAlive(this);
                return ret_var;
            }
        }

        /// <summary>
        /// Decodes the code on every access and returns a fresh object, so changing that object
        /// does not change the stored code. A code with fewer than 15 fields reads as null.
        /// </summary>
        public RecentUserInfo this[int index]
        {
            get
            {
                RecentUserInfo ret_var = this.CreateInfo(this.codes[index]);
                GC.KeepAlive(this);
                return ret_var;
            }
        }

        public string get_Code(int index)
        {
            string ret_var = this.codes[index];
            GC.KeepAlive(this);
            return ret_var;
        }

        /// <summary>
        /// Only the last entry is compared, on every field except StartDate, SaveDate and
        /// UpdateCount. On a match that entry keeps its StartDate, takes the new SaveDate and adds
        /// the counts, so 3 stored plus 2 incoming gives 5. If the last code does not decode to at
        /// least 15 fields, the record is appended. A last code that is not valid Base64 makes
        /// Convert.FromBase64String throw.
        /// </summary>
        public void Add(RecentUserInfo info) {
            RecentUserInfo	reference			= null;

            int copy_03;
            if(this.codes.Count > 0){
                int 			copy_01		= this.codes.Count - 1;
                reference		= this.CreateInfo(this.codes[copy_01]);
                if(reference != null
                    && (reference.Product != info.Product
                        || reference.Version != info.Version
                        || reference.Build != info.Build
                        || reference.ShellType != info.ShellType
                        || reference.Bit != info.Bit
                        || reference.Size != info.Size
                        || reference.SerialNumber != info.SerialNumber
                        || reference.MachineName != info.MachineName
                        || reference.UserName != info.UserName
                        || reference.AccountName != info.AccountName
                        || reference.GUID != info.GUID
                        || reference.Culture != info.Culture)
                    )
                    reference				= null;
            }
            if(reference == null){
                this.codes.Add(this.CreateCode(info));
            }else{
                reference.SaveDate		= info.SaveDate;
                reference.UpdateCount	= reference.UpdateCount + info.UpdateCount;

                 copy_03		= this.codes.Count - 1;
                this.codes[copy_03]	= this.CreateCode(reference);
            }
			GC.KeepAlive(this);
        }

        public void Load(SettingsProvider settingsProvider) {
            int		index;
            string	code;
            int 	count	= 0;
            string	tmp_02	= null;
            this.codes.Clear();
            settingsProvider.GetValue("RecentUserInfos.Count", ref count);
            index	= 0;
            // Empty codes are skipped, so after loading Count can be smaller than the stored
            // count, and indices are renumbered on the next Save.
            if(0 < count)
                do{
                    tmp_02	= "";
                    settingsProvider.GetValue("RecentUserInfos.Info" + index, ref tmp_02);
                    code = tmp_02;
                    if(!string.IsNullOrEmpty(code))
                        this.codes.Add(code);
                    index = index + 1;
                }while(index < count);
			GC.KeepAlive(this);
        }

        public void Save(SettingsProvider settingsProvider)
        {
            int count = this.codes.Count;
            settingsProvider.SetValue<int>("RecentUserInfos.Count", count);
            int index = 0;
            string code;
            // Writes indices 0 to Count-1 with no gaps, matching the loop in Load.
            if (0 < this.codes.Count)
                do
                {
                    code = this.codes[index];
                    settingsProvider.SetValue("RecentUserInfos.Info" + index, code);
                    ++index;
                }
                while (index < this.codes.Count);
			GC.KeepAlive(this);
        }

        public RecentUserInfo CreateInfo(string code) {
            RecentUserInfo	ret_val;
            List<string> tmp = StringConvert.SplitCsvString(Encoding.UTF8.GetString(Convert.FromBase64String(code)));
            RecentUserInfo copy_05;
            // Fields after the fifteenth are ignored; fewer than fifteen yields null rather than a
            // partial record.
            if(tmp.Count < 15){
				GC.KeepAlive(this);
                return null;
			}
            ret_val = new RecentUserInfo();
            copy_05 = ret_val;
                copy_05.Product = tmp[0];
                copy_05.Version = tmp[1];
                copy_05.Build = tmp[2];
                copy_05.ShellType = tmp[3];
                copy_05.Bit = tmp[4];
                copy_05.Size = tmp[5];
                copy_05.SerialNumber = tmp[6];
                copy_05.MachineName = tmp[7];
                copy_05.UserName = tmp[8];
                copy_05.AccountName = tmp[9];
                copy_05.GUID = tmp[10];
                copy_05.Culture = tmp[11];
                copy_05.StartDate = tmp[12];
                copy_05.SaveDate = tmp[13];
                copy_05.UpdateCount = StringConvert.ToInt32(tmp[14]);
			GC.KeepAlive(this);
            return ret_val;
        }

        public string CreateCode(RecentUserInfo info)
        {
            int updateCount = info.UpdateCount;
            // Field order here must match the indices read in CreateInfo; UpdateCount is stored as
            // its decimal text.
            string requiredCsv = StringConvert.GetCsvString(new string[15]
            {
        info.Product,
        info.Version,
        info.Build,
        info.ShellType,
        info.Bit,
        info.Size,
        info.SerialNumber,
        info.MachineName,
        info.UserName,
        info.AccountName,
        info.GUID,
        info.Culture,
        info.StartDate,
        info.SaveDate,
        updateCount.ToString()
            });
            string base64String = Convert.ToBase64String(Encoding.UTF8.GetBytes(requiredCsv));
			GC.KeepAlive(this);
            return base64String;
        }

        public void Clear()
        {
            this.codes.Clear();
			GC.KeepAlive(this);
        }

        /// <summary>
        /// Copies the code strings into this list, so the two collections share no list; a null
        /// source throws.
        /// </summary>
        public void Copy(RecentUserInfos recentUserInfos)
        {
            this.codes.Clear();
            foreach (string code in recentUserInfos.codes)
                this.codes.Add(code);
			GC.KeepAlive(this);
        }

        public RecentUserInfos Clone()
        {
            RecentUserInfos recentUserInfos = new RecentUserInfos();
            recentUserInfos.Copy(this);
            return recentUserInfos;
        }
    }
}
