#if V24
using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Commands.DWGdirect;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;


#endif

namespace ValleLia.Commands.Drawing
  {
#if V24
  public class ConvertDXFToImage : Import
    {
    private class LightDistributionToImageArg
      {
      public uint ExternalID;
      public uint EntityID;
      public string ImagePath;
      }

    private class DXFImageArg
      {
      public string DXFPath;
      public string ImagePath;
      public int Dpi;
      public double ViewScale;
      public bool UseColor;
      public Color Color;
      public Color BackColor;
      }

    private class LightDistributionDXFImageArg : LightDistributionToImageArg
      {
      public bool IsFigureOnly;
      public int Dpi;
      public Color Color;
      }

    private LightDistributionToImageArg ldImageArg;
    private DXFImageArg dxfImageArg;

    public ConvertDXFToImage()
      {
      }

    public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
      {
      if (args.Length >= 2)
        {
        if (args[1] == "SaveLpDXFAsImage")
          {
          return InitSaveLightDistributionDXFAsImage(args);
          }
        if (args[1] == "SaveLpPhoto")
          {
          return InitSaveLightDistributionPhoto(args);
          }
        if (args[1] == "SaveDXFAsImage")
          {
          return InitSaveDXFAsImage(args);
          }
        }
      return false;
      }

    public override void OnStart()
      {
      SaveImage();
      CommandEnd();
      }

    public override void OnEnd()
      {
      }

    private bool InitSaveLightDistributionDXFAsImage(string[] args)
      {
      if (args.Length >= 8)
        {
        
        LightDistributionDXFImageArg lightDistributionDXFImageArg =
        new LightDistributionDXFImageArg();
        lightDistributionDXFImageArg.ExternalID = StringConvert.ToUInt32(args[2]);
        lightDistributionDXFImageArg.EntityID = StringConvert.ToUInt32(args[3]);
        lightDistributionDXFImageArg.ImagePath = args[4];
        lightDistributionDXFImageArg.IsFigureOnly = StringConvert.ToBoolean(args[5]);
        lightDistributionDXFImageArg.Dpi = StringConvert.ToInt32(args[6]);
        Color color = Color.FromArgb((int)StringConvert.ToUInt32(args[7]));
        lightDistributionDXFImageArg.Color = color;
        if (lightDistributionDXFImageArg.EntityID != 0 && !string.IsNullOrEmpty(lightDistributionDXFImageArg.ImagePath))
          {
          ldImageArg = lightDistributionDXFImageArg;
          return true;
          }
        }
      return false;
      }

    private bool InitSaveLightDistributionPhoto(string[] args)
      {
      if (args.Length >= 5)
        {
        ldImageArg = new LightDistributionToImageArg();
        ldImageArg.ExternalID = StringConvert.ToUInt32(args[2]);
        ldImageArg.EntityID = StringConvert.ToUInt32(args[3]);
        ldImageArg.ImagePath = args[4];
        bool isValid;
        LightDistributionToImageArg lightDistributionToImageArg = ldImageArg;
        if (lightDistributionToImageArg.EntityID != 0 && !string.IsNullOrEmpty(lightDistributionToImageArg.ImagePath))
          {
          isValid = true;
          }
        else
          {
          isValid = false;
          }
        return isValid;
        }
      return false;
      }

    private bool InitSaveDXFAsImage(string[] args)
      {
      if (args.Length >= 5)
        {
        dxfImageArg = new DXFImageArg();
        dxfImageArg.DXFPath = args[2];
        dxfImageArg.ImagePath = args[3];
        dxfImageArg.Dpi = StringConvert.ToInt32(args[4]);
        DXFImageArg arg = dxfImageArg;
        arg.ViewScale = 0.05;
        arg.UseColor = false;
        dxfImageArg.BackColor = Color.White;
        if (args.Length >= 6 && !string.IsNullOrEmpty(args[5]))
          {
          double value = StringConvert.ToDouble(args[5]);
          if (value > 0.0)
            {
            dxfImageArg.ViewScale = value;
            }
          }
        if (args.Length >= 7 && !string.IsNullOrEmpty(args[6]))
          {
          dxfImageArg.UseColor = true;
          Color color = Color.FromArgb((int)StringConvert.ToUInt32(args[6]));
          dxfImageArg.Color = color;
          }
        if (args.Length >= 8 && !string.IsNullOrEmpty(args[7]))
          {
          Color color2 = Color.FromArgb((int)StringConvert.ToUInt32(args[7]));
          dxfImageArg.BackColor = color2;
          }
        bool isValid;
        if (!string.IsNullOrEmpty(dxfImageArg.DXFPath) && !string.IsNullOrEmpty(dxfImageArg.ImagePath))
          {
          isValid = true;
          }
        else
          {
          isValid = false;
          }
        return isValid;
        }
      return false;
      }

    private void SaveImage()
      {
      LightDistributionToImageArg lightDistributionToImageArg = ldImageArg;
      if (lightDistributionToImageArg != null)
        {
        if (lightDistributionToImageArg is LightDistributionDXFImageArg)
          {
          SaveLightDistributionDXFAsImage(lightDistributionToImageArg as LightDistributionDXFImageArg);
          }
        else
          {
          SaveLightDistributionPhotoImage(lightDistributionToImageArg);
          }
        }
      else
        {
        DXFImageArg dXFImageArg = dxfImageArg;
        if (dXFImageArg != null)
          {
          SaveDXFAsImage(dXFImageArg);
          }
        }
      }

    private bool SaveLightDistributionDXFAsImage(LightDistributionDXFImageArg dxfImageArg)
      {
      ValleLia.Entities.Facility.FacilityEntity facilityEntity = FindEntity(dxfImageArg.ExternalID, dxfImageArg.EntityID) as ValleLia.Entities.Facility.FacilityEntity;
      if (facilityEntity == null)
        {
        return false;
        }
      bool result = false;
      DbEntities lightingEquipmentDXF = GetLightingEquipmentDXF(facilityEntity, dxfImageArg);
      if (lightingEquipmentDXF != null && lightingEquipmentDXF.Count > 0)
        {
        Color white = Color.White;
        result = SaveEntitiesToImage(dxfImageArg.ImagePath, lightingEquipmentDXF, dxfImageArg.Dpi, 1.0, white);
        }
      return result;
      }

    private DbEntities GetLightingEquipmentDXF(ValleLia.Entities.Facility.FacilityEntity fent, LightDistributionDXFImageArg dxfImageArg)
      {
      LightDistributionData lightDistributionData = fent.GetLightDistributionData();
      if (lightDistributionData != null && !string.IsNullOrEmpty(lightDistributionData.DxfData))
        {
        string path = ValleLia.Application.Temporary.CreateFolder();
        string path2;
        if (string.IsNullOrEmpty(lightDistributionData.DxfFilename))
          {
          path2 = "figure.dxf";
          }
        else
          {
          path2 = lightDistributionData.DxfFilename;
          }
        string text = Path.Combine(path, path2);
        Zip.DecompressZlib(lightDistributionData.DxfData, text);
        DbEntities result = LoadDXFFile(text, dxfImageArg.IsFigureOnly, true, dxfImageArg.Color);
        ValleLia.Application.Temporary.DeleteFolder(path);
        return result;
        }
      return new DbEntities();
      }

    private DbEntities LoadDXFFile(string dxfPath, bool removeText, bool useColor, Color color)
      {
      DbEntities dbEntities = null;
      if (File.Exists(dxfPath))
        {
        ServicesInit();
        layerMask = new Mask();
        dbEntities = LoadLightingEquipmentFigureDxf(dxfPath);
        ServicesUninit();
        }
      if (dbEntities != null && dbEntities.Count > 0)
        {
        RemoveStatusDeleteEntities(dbEntities);
        DeleteHiddenLayerEntities(dbEntities);
        if (removeText)
          {
          RemoveTextEntities(dbEntities);
          }
        if (useColor)
          {
          short penColor = CustomColors.GetPenColor(color);
          foreach (DbEntity dbEntity in dbEntities)
            {
            if (dbEntity is ValleLia.Entities.Entity)
              {
              (dbEntity as ValleLia.Entities.Entity).PenColor = penColor;
              }
            }
          }
        Grouping(dbEntities);
        dbEntities.Add(EntityComposition(dbEntities, Command.CompositionTypes.AllEntities));
        RemoveStatusDeleteEntities(dbEntities);
        }
      return dbEntities;
      }

    private void DeleteHiddenLayerEntities(DbEntities entities)
      {
      if (layerMask != null)
        {
        DbEntities dbEntities = new DbEntities();
        foreach (DbEntity dbEntity in entities)
          {
          if (dbEntity is ValleLia.Entities.Entity entity)
            {
            if (!layerMask.get_Display(entity.LayerID))
              {
              dbEntities.Add(dbEntity);
              }
            if (!layerMask.get_Print(entity.LayerID))
              {
              dbEntities.Add(dbEntity);
              }
            }
          }
        entities.Remove(dbEntities);
        }
      }

    private bool SaveEntitiesToImage(string imagePath, DbEntities entities, int dpi, double viewScale, Color backColor)
      {
      if (entities.Count == 0)
        {
        return false;
        }
      Box boundingBox = entities.GetBoundingBox();
      ValleLia.Math.Rectangle rectangle = boundingBox.GetRectangle(ValleLia.Math.Point.ZVector);
      while (dpi > 0)
        {
        Size bitmapSize = default(Size);
        while (dpi > 0)
          {
          Bitmap bitmap = null;
          bool created = false;
          try
            {
            double dpiValue = (double)dpi;
            bitmapSize.Width = (int)(rectangle.Width * dpiValue * viewScale / 25.4);
            bitmapSize.Height = (int)(rectangle.Height * dpiValue * viewScale / 25.4);
            bitmap = new Bitmap(bitmapSize.Width, bitmapSize.Height);
            created = true;
            }
          catch (Exception)
            {
            }
          finally
            {
            if (bitmap != null)
              {
              bitmap.Dispose();
              }
            }
          if (created)
            {
            break;
            }
          dpi -= 50;
          }
        if (dpi <= 0)
          {
          break;
          }
        Bitmap bitmap3 = null;
        try
          {
          CreateBitmapArg createBitmapArg = new CreateBitmapArg();
          View view = new View(0.0, 0.0, 0.0);
          createBitmapArg.View = view;
          createBitmapArg.ViewScale = viewScale;
          createBitmapArg.MinSize = 0.0;
          createBitmapArg.BitmapSize = bitmapSize;
          createBitmapArg.BackColor = backColor;
          createBitmapArg.Hidden = true;
          createBitmapArg.ShowChainNo = false;
          createBitmapArg.ShowBasepoint = false;
          bitmap3 = Database.CreateBitmap(entities, createBitmapArg);
          if (bitmap3 != null)
            {
            float resolution = (float)dpi;
            bitmap3.SetResolution(resolution, resolution);
            bitmap3.Save(imagePath);
            return true;
            }
          }
        catch (Exception)
          {
          }
        finally
          {
          if (bitmap3 != null)
            {
            bitmap3.Dispose();
            }
          }
        dpi -= 50;
        }
      return false;
      }

    private void RemoveStatusDeleteEntities(DbEntities entities)
      {
      DbEntities dbEntities = new DbEntities();
      foreach (DbEntity dbEntity in entities)
        {
        if (dbEntity.IsStatusDelete)
          {
          dbEntities.Add(dbEntity);
          }
        }
      entities.Remove(dbEntities);
      }

    private void RemoveTextEntities(DbEntities entities)
      {
      DbEntities dbEntities = new DbEntities();
      foreach (DbEntity dbEntity in entities)
        {
        if (dbEntity is Text)
          {
          dbEntities.Add(dbEntity);
          }
        }
      entities.Remove(dbEntities);
      }

    private bool SaveLightDistributionPhotoImage(LightDistributionToImageArg arg)
      {
      ValleLia.Entities.Facility.FacilityEntity facilityEntity = FindEntity(arg.ExternalID, arg.EntityID) as ValleLia.Entities.Facility.FacilityEntity;
      if (facilityEntity == null)
        {
        return false;
        }
      LightDistributionData lightDistributionData = facilityEntity.GetLightDistributionData();
      if (lightDistributionData != null && !string.IsNullOrEmpty(lightDistributionData.JpgData))
        {
        string imageFileName = arg.ImagePath;
        bool result = SaveBase64ToImageFile(lightDistributionData.JpgData, imageFileName);
        return result;
        }
      return false;
      }

    private bool SaveBase64ToImageFile(string base64, string outputFileName)
      {
      Stream stream = null;
      BinaryReader binaryReader = null;
      List<byte> list = new List<byte>();
      try
        {
        stream = new MemoryStream(Convert.FromBase64String(base64), false);
        binaryReader = new BinaryReader(stream);
        while (true)
          {
          list.Add(binaryReader.ReadByte());
          }
        }
      catch (Exception)
        {
        }
      finally
        {
        if (binaryReader != null)
          {
          binaryReader.Close();
          }
        if (stream != null)
          {
          stream.Close();
          }
        }
      FileStream fileStream = null;
      try
        {
        byte[] array = list.ToArray();
        fileStream = new FileStream(outputFileName, FileMode.Create, FileAccess.Write);
        fileStream.Write(array, 0, array.Length);
        }
      catch (Exception)
        {
        return false;
        }
      finally
        {
        if (fileStream != null)
          {
          fileStream.Close();
          }
        }
      return true;
      }

    private bool SaveDXFAsImage(DXFImageArg arg)
      {
      bool result = false;
      DbEntities entities = LoadDXFFile(arg.DXFPath, removeText: false, arg.UseColor, arg.Color);
      if (entities != null && entities.Count > 0)
        {
        result = SaveEntitiesToImage(arg.ImagePath, entities, arg.Dpi, arg.ViewScale, arg.BackColor);
        }
      return result;
      }
    }
#endif
  }
