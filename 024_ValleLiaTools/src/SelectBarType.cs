namespace ValleLia.Tools {
   /// <summary>
   /// <para>
   /// 選択バーの種類を表す列挙型です。
   /// </para>
   /// <para>
   /// 選択バーは現在の対象図形の情報の表示（図形選択時）や、操作の案内を表示する役割を持っています。
   /// </para>
   /// </summary>
   public enum SelectBarType {
      /// <summary>
      /// 配管以外の通常の図面作成に対して使用される種類を意味します。
      /// </summary>
      EntityNormal = 0,

      /// <summary>
      /// 器具、機械に対して使用される種類を意味します。
      /// </summary>
      EntityEquipment = 1,

      /// <summary>
      /// 管継手に対して使用される種類を意味します。
      /// </summary>
      EntityJoint = 2,

      /// <summary>
      /// 管路（結線情報）に対して使用される種類を意味します。
      /// </summary>
      EntityRoute = 3,

      /// <summary>
      /// 電気以外の線図または一部の空調線図に対して使用される種類を意味します。
      /// </summary>
      EntityPropertyNormal = 4,

      /// <summary>
      /// 電気以外の線図の場合に使用されます。
      /// </summary>
      EntityPropertyEquipment = 5,

      /// <summary>
      /// 電気の線図の場合に使用されます。
      /// </summary>
      EntityPropertyJoint = 6,

      /// <summary>
      /// 電気の線図の場合に使用されます。
      /// </summary>
      EntityPropertyRoute = 7
      ,
      // 呼び出し側が使う項目
      Both = 8,
      ContextBar = 9,
      DynamicValue = 10,
      Entity = 11,
      Equipment = 12,
      Equipment2 = 13,
      ExtendedSelection = 14,
      External = 0x100, // 他の種類と組み合わせる(Entity|External など)
      FloorLine = 16,
      ForPropertyEquipment = 17,
      ForPropertyJoint = 18,
      ForPropertyNormal = 19,
      ForPropertyRoute = 20,
      LineSelectHighPriority = 21,
      MaterialDesign = 22,
      None = 23,
      NoneProperty = 24,
      Normal = 25,
      Other = 26,
      OtherProperty = 27,
      ParentEntity = 28,
      Point = 29,
      PointProperty = 30,
      Route = 31,
      Text = 32,
      TextProperty = 33,
      VerticalHorizontal = 34,
      Wire = 35,
   }
}
