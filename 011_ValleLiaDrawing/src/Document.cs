using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Tools.MatchingExpressions;

namespace ValleLia.Drawing
{
    /// <summary>
    /// 표시용 문서 클래스입니다.
    /// </summary>
    public abstract class Document : ValleLia.Tools.Document
    {
        /// <summary>
        /// 도면 모드에서 색 표시 금지 여부
        /// </summary>
        public abstract bool DrawDisableColorByDrawingMode { get; }

        /// <summary>
        /// 선택한 도면 모드
        /// </summary>
        public abstract DrawingMode SelectDrawingMode { get; }

        /// <summary>
        /// 전체 레이아웃 유일 ID
        /// </summary>
        public abstract uint[] LayoutOrder { get; }

        /// <summary>
        /// 레이아웃 반환
        /// </summary>
        public abstract Layout get_Layout(uint layoutID);

        /// <summary>
        /// 도면 모드를 반환합니다.
        /// </summary>
        public abstract DrawingMode DrawingMode { get; }

        /// <summary>
        /// active 도면 패널를 반환합니다.
        /// </summary>
        public abstract DrawingPanel ActiveDrawingPanel { get; }

        /// <summary>
        /// 상태바에 표시되는 뷰포트패널
        /// </summary>
        public abstract ViewportPanel get_ViewportPanel(int no);

        /// <summary>
        /// 레이어 패널
        /// </summary>
        public abstract LayersPanel LayersPanel { get; }

        /// <summary>
        /// 간섭 패널
        /// </summary>
        public abstract InterferencePanel InterferencePanel { get; }

        /// <summary>
        /// 시뮬레이션 패널
        /// </summary>
        public abstract SimulationPanel SimulationPanel { get; }

        /// <summary>
        /// CaltaNoBIM 부품검색용 도킹바 패널
        /// </summary>
        public abstract PartsSearchPanel PartsSearchPanel { get; }

        /// <summary>
        /// CaltaNoBIM 부품검색패널
        /// </summary>
        public abstract ValleLia.Forms.DockingBar.DockingBarPartsSearch PartsSearchBar { get; }

        /// <summary>
        /// 마커 패널
        /// </summary>
        public abstract MarkerPanel MarkerPanel { get; }

        /// <summary>
        /// 줌 패널
        /// </summary>
        public abstract ZoomPanel ZoomPanel { get; }

        /// <summary>
        /// 엔티티 트리 패널
        /// </summary>
        public abstract EntityTreePanel EntityTreePanel { get; }

        /// <summary>
        /// 공정관리 패널
        /// </summary>
        public abstract ProgressManagementPanel ProgressManagementPanel { get; }

        /// <summary>
        /// 실면적 증명서 계산 패널
        /// </summary>
        public abstract RoomSpecificationPanel RoomSpecificationPanel { get; }
        /// <summary>
        /// Panel for the smoke exhaust area feature, exposed beside RoomSpecificationPanel. It has
        /// its own settings (SmokeExhaustAreaSetting) and data (SmokeExhaustAreas). The
        /// implementing document owns the instance; callers should read it through this property
        /// rather than cache it past the document's lifetime.
        /// </summary>
        public abstract SmokeExhaustAreaPanel SmokeExhaustAreaPanel { get; }

        /// <summary>
        /// 공조 측정 패널
        /// </summary>
        public abstract HvacMeasurePanel HvacMeasurePanel { get; }

        /// <summary>
        /// 디버그용 패널을 반환합니다.
        /// </summary>
        public abstract System.Windows.Forms.UserControl get_DebugPanel(string name);

        /// <summary>
        /// 시뮬레이션 전용 문서 반환
        /// </summary>
        public abstract ValleLia.Tools.SimulationDocument get_SimulationDocument(ValleLia.Tools.SimulationClassification classification);

        /// <summary>
        /// 현재 레이아웃의 유일 ID
        /// </summary>
        public abstract uint CurrentLayoutID { get; }

        /// <summary>
        /// 레이어 정보
        /// </summary>
        public abstract Layers Layers { get; }

        /// <summary>
        /// 외부 부품 정보
        /// </summary>
        // The indexer named ExternalLayers, as a get_ method: ValleLia.Tools.Document already has the uint indexer (ArchiBaseLineList).
        public abstract Layers get_ExternalLayers(uint externalID);

        /// <summary>
        /// 레이어 불투명도
        /// </summary>
        public abstract Opacities LayerOpacities { get; }

        /// <summary>
        /// 외부 부품 불투명도
        /// </summary>
        public abstract ExternalOpacities ExternalLayerOpacities { get; }

        /// <summary>
        /// 외부 부품 설정
        /// </summary>
        public abstract ValleLia.Tools.ExternalReferenceSetting ExternalReferenceSetting { get; }

        /// <summary>
        /// 체크모드 설정
        /// </summary>
        public abstract ValleLia.Tools.CheckModeSetting CheckModeSetting { get; }

        /// <summary>
        /// 부품 테두리 설정
        /// </summary>
        public abstract ValleLia.Tools.PartsOutlineSettings PartsOutlineSettings { get; }

        /// <summary>
        /// 마커 관리 정보
        /// </summary>
        public abstract ValleLia.Tools.MarkerManagementInfos MarkerManagementInfos { get; }

        /// <summary>
        /// 실면적 증명서 설정
        /// </summary>
        public abstract ValleLia.Tools.RoomSpecificationSettings RoomSpecificationSettings { get; }
        /// <summary>
        /// 제외면적 증명서 설정
        /// </summary>
        public abstract ValleLia.Tools.SmokeExhaustAreaSetting SmokeExhaustAreaSetting { get; }

        /// <summary>
        /// Smoke exhaust area data held by this document, kept apart from SmokeExhaustAreaSetting,
        /// which holds the options. GetSmokeExhaustEdgeEntityKeys returns the boundary entities
        /// that belong to these areas.
        /// </summary>
        public abstract SmokeExhaustAreas SmokeExhaustAreas { get; }

        /// <summary>
        /// 현재 선택한 엔티티 키
        /// </summary>
        public abstract ValleLia.Tools.EntityKeys SelectEntityKeys { get; }

        /// <summary>
        /// 현재 뷰포트 바 번호. [0, 2]
        /// </summary>
        public abstract int CurrentViewportBarNo { get; }

        /// <summary>
        /// 선택 뷰포트 바 번호. [0, 2]
        /// </summary>
        public abstract int SelectViewportBarNo { get; }

        /// <summary>
        /// Viewport bar number not taken by the current or selected bar. It sits beside
        /// CurrentViewportBarNo and SelectViewportBarNo, which are documented as [0, 2], so callers
        /// should expect a value in the same range and pass it to get_ViewportPanel.
        /// </summary>
        public abstract int FreeViewportBarNo { get; }

        /// <summary>
        /// 현재 레이아웃의 탭 그룹 이름
        /// </summary>
        public abstract string CurrentLayoutTabGroup { get; }

        /// <summary>
        /// 실행취소 수
        /// </summary>
        public abstract int UndoCount { get; }

        /// <summary>
        /// 다시실행 수
        /// </summary>
        public abstract int RedoCount { get; }

        /// <summary>
        /// CaltaNoBIM 용 파일러 설정 정보
        /// </summary>
        public abstract ToFilderInfo ToFilderInfo { get; set; }

        /// <summary>
        /// CaltaNoBIM 용 로보토고 설정 정보
        /// </summary>
        public abstract ToRebroToGoInfo ToRebroToGoInfo { get; set; }

        #region 노티파이
        /// <summary>
        /// 그리기 문서 전체에 엔티티 갱신 통지합니다. 
        /// 마우스 이벤트 처리 중 등에 호출해주세요. 
        /// </summary>
        public abstract void RefreshUpdateDrawEntity(uint layoutID);

        /// <summary>
        /// 그리기 문서 전체에 엔티티 갱신 통지합니다. 
        /// 마우스 이벤트 처리 중 등에 호출해주세요. 
        /// </summary>
        public abstract void SetUpdateDrawEntity(uint layoutID);

        /// <summary>
        /// 그리기 문서 전체에 엔티티 갱신 통지합니다. 
        /// 마우스 이벤트 처리 중 등에 호출해주세요.
        /// 단, 이 경우는 레이어 표시상태전환이 동반되는 레이아웃 이동이나 
        /// 전 레이아웃에 해당하는 명령에서는 사용하지 않습니다.
        /// </summary>
        public abstract void SetUpdateDrawEntity();

        /// <summary>
        /// 지정한 레이아웃의 다시 그리기 합니다. 
        /// 마우스 이벤트 처리 중 등에 호출해주세요. 
        /// </summary>
        public abstract void SetRedrawLayout(uint layoutID);

        /// <summary>
        /// 그리기 문서 전체에 다시 그리기 합니다. 
        /// 마우스 이벤트 처리 중 등에 호출해주세요. 
        /// </summary>
        public abstract void SetRedrawLayout();

        /// <summary>
        /// 지정한 레이아웃의 선택 표시 다시 그리기 합니다. 
        /// 마우스 이벤트 처리 중 등에 호출해주세요. 
        /// </summary>
        public abstract void SetRedrawSelect(uint layoutID);

        /// <summary>
        /// 그리기 문서 전체에 선택 표시 다시 그리기 합니다. 
        /// 마우스 이벤트 처리 중 등에 호출해주세요. 
        /// </summary>
        public abstract void SetRedrawSelect();

        /// <summary>
        /// 지정한 레이아웃의 고무줄 다시 그리기 합니다. 
        /// 마우스 이벤트 처리 중 등에 호출해주세요. 
        /// </summary>
        public abstract void SetRedrawRubber(uint layoutID);

        /// <summary>
        /// 그리기 문서 전체에 고무줄 다시 그리기 합니다. 
        /// 마우스 이벤트 처리 중 등에 호출해주세요. 
        /// </summary>
        public abstract void SetRedrawRubber();

        /// <summary>
        /// 지정한 레이아웃의 창 표시 다시 그리기 합니다. 
        /// 마우스 이벤트 처리 중 등에 호출해주세요. 
        /// </summary>
        public abstract void SetRedrawWindow(uint layoutID);

        /// <summary>
        /// 그리기 문서 전체에 창 표시 다시그리기 합니다. 
        /// 마우스 이벤트 처리 중 등에 호출해주세요. 
        /// </summary>
        public abstract void SetRedrawWindow();

        /// <summary>
        /// 3D 레이어의 1층 레이어만 반투명으로 그리기 합니다.
        /// </summary>
        public abstract void RedrawShading();

        /// <summary>
        /// 쉐이딩 정보을 업데이트합니다.
        /// </summary>
        public abstract void UpdateShadingEntity();

        /// <summary>
        /// 쉐이딩 정보을 업데이트합니다.(레이어 상태 대응)
        /// </summary>
        public abstract void UpdateShadingEntityByLayer();
        /// <summary>
        /// Refreshes the shading information items. When force is true, the caller is asking for
        /// the update to run even if the implementation would otherwise judge it unneeded. When
        /// force is false, the implementation may skip the update, so callers that have just
        /// changed data the shading depends on should pass true.
        /// </summary>
        public abstract void UpdateShadingInfomationItem(bool force);

        /// <summary>
        /// 모델 엔티티ID 컬렉션에서 엔티티 갱신 통지합니다. 
        /// </summary>
        public abstract void SetUpdateDrawEntityByModelEntity(UInt32CollectionDictionary ids);

        /// <summary>
        /// 모델 엔티티ID 컬렉션에서 링크 엔티티도 포함하여 엔티티 갱신 통지합니다. 
        /// </summary>
        public abstract void SetUpdateDrawEntityByModelEntityIncludeLinkEntity(UInt32CollectionDictionary ids);

        /// <summary>
        ///　탭 패널 업데이트
        /// </summary>
        public abstract void UpdateTabPanel();

        /// <summary>
        ///　레이어 패널 마스크 정보 업데이트
        /// </summary>
        public abstract void UpdateLayerMaskOfLayerPanel();

        /// <summary>
        ///　도면 패널에 고무줄을 추가합니다. 
        /// </summary>
        public abstract void AddRubberItem(IRubberItem item);

        /// <summary>
        ///　도면 패널에 고무줄을 삭제합니다. 
        /// </summary>
        public abstract void RemoveRubberItem(IRubberItem item);

        /// <summary>
        ///　「계산 설정」 계산 영역에 고무줄 추가
        /// </summary>
        public abstract void AddCalcRubberItem(IRubberItem item);

        /// <summary>
        ///　「계산 설정」 계산 영역에 고무줄 삭제
        /// </summary>
        public abstract void RemoveCalcRubberItem(IRubberItem item);

        /// <summary>
        /// 부품검색용 고무줄 설정
        /// </summary>
        public abstract void SetPartsSearchRubberItem(RubberOfPartsSearch item);

        /// <summary>
        /// 픽업용 고무줄 설정
        /// </summary>
        public abstract void SetPickupRubberItem(RubberOfPickup item);

        /// <summary>
        /// 마커 배치용 고무줄 설정
        /// </summary>
        public abstract void SetMarkerRubberItem(RubberOfMarker item);

        /// <summary>
        /// 트랙커를 등록합니다.
        /// </summary>
        public abstract void AddTracker(Tracker tracker);

        /// <summary>
        /// 트랙커를 해제합니다.
        /// </summary>
        public abstract void RemoveTracker(Tracker tracker);

        #endregion


        #region Blink
        /// <summary>
        /// 점멸 엔티티 정보를 설정합니다.
        /// </summary>
        public abstract void SetBlinkEntities(UInt32CollectionDictionary idsDictionary, bool includeModule);

        /// <summary>
        /// Blinks these entities, without the modules they belong to.
        /// </summary>
        public void SetBlinkEntities(UInt32CollectionDictionary idsDictionary)
        {
            SetBlinkEntities(idsDictionary, false);
        }

        /// <summary>
        /// 점멸 엔티티 정보를 초기화 합니다.
        /// </summary>
        public abstract void ClearBlinkEntities();
        #endregion

        #region 그리기
        /// <summary>
        /// 지정한 도면 패널에 지정한 Graphics로 레이아웃을 그립니다. 
        /// </summary>
        public abstract void DrawLayout(DrawingPanel drawingPanel, Graphics graphics, InterruptPaint interruptPaint);

        /// <summary>
        /// 지정한 도면 패널에 지정한 Graphics로 선택(원 맨 위 레이어)을 그립니다. 
        /// </summary>
        public abstract void DrawSelect(DrawingPanel drawingPanel, Graphics graphics, InterruptPaint interruptPaint);

        /// <summary>
        /// 지정한 도면 패널에 지정한 Graphics로 고무줄 그립니다. 
        /// </summary>
        public abstract void DrawRubber(DrawingPanel drawingPanel, Graphics graphics, InterruptPaint interruptPaint);

        /// <summary>
        /// 지정한 도면 패널에 지정한 Graphics로 창 표시 그립니다. 
        /// </summary>
        public abstract void DrawWindow(DrawingPanel drawingPanel, Graphics graphics);

        /// <summary>
        /// 점멸을 위한 비트맵 생성합니다.
        /// </summary>
        public abstract Bitmap CreateBlinkBitmap(DrawingPanel drawingPanel, Graphics baseGraphics, InterruptPaint interruptPaint, bool isEnabledFill);
        #endregion


        #region 마우스 이벤트 통지
        /// <summary>
        /// 도면 패널에서 마우스가 왼쪽 버튼이 눌러질 때 호출됩니다.
        /// </summary>
        /// <param name="point">위치</param>
        public abstract void MouseLeftDown(DrawingPanel drawingPanel, Point point);

        /// <summary>
        /// 도면 패널에서 마우스가 왼쪽 버튼이 눌러진채로 마우스를 이동될 때 호출됩니다.
        /// </summary>
        /// <param name="point">위치</param>
        public abstract void MouseLeftDrag(DrawingPanel drawingPanel, Point point);

        /// <summary>
        /// 도면 패널에서 마우스가 왼쪽 버튼이 놓아질 때 호출됩니다.
        /// </summary>
        /// <param name="point">위치</param>
        public abstract void MouseLeftUp(DrawingPanel drawingPanel, Point point);

        /// <summary>
        /// 도면 패널에서 마우스가 도면 패널 밖으로 나갔을 때 호출됩니다.
        /// </summary>
        public abstract void MouseLeftLeave(DrawingPanel drawingPanel);

        /// <summary>
        /// 도면 패널에서 마우스 왼쪽 버튼 더블클릭할 때 호출됩니다.
        /// </summary>
        public abstract void MouseLeftDoubleClick(DrawingPanel drawingPanel, Point point);

        /// <summary>
        /// 도면 패널에서 마우스가 왼쪽 버튼이 눌러진채로 마우스 오른쪽 버튼이 눌러졌을 때 호출됩니다.
        /// </summary>
        public abstract void MouseLeftDragingRightDown(DrawingPanel drawingPanel, Point point);

        /// <summary>
        /// 도면 패널에서 마우스 가운데 버튼 더블클릭할 때 호출됩니다.
        /// </summary>
        public abstract void MouseMiddleDoubleClick(DrawingPanel drawingPanel, Point point);

        /// <summary>
        /// 도면 패널에서 마우스가 오른쪽 버튼이 눌러질 때 호출됩니다.
        /// </summary>
        /// <param name="point">위치</param>
        public abstract void ContextMenu(DrawingPanel drawingPanel, Point point);

        /// <summary>
        /// 도면 패널에서 마우스가 오른쪽 버튼이 눌러진채로 마우스가 이동을 시작될 때 호출됩니다.
        /// </summary>
        /// <param name="point">위치</param>
        public abstract void OrbitStart(DrawingPanel drawingPanel, Point point);

        /// <summary>
        /// 도면 패널에서 마우스가 오른쪽 버튼이 눌러진채로 마우스 이동될 때 호출됩니다.
        /// </summary>
        /// <param name="point">위치</param>
        public abstract void Orbit(DrawingPanel drawingPanel, Point point);

        /// <summary>
        /// 도면 패널에서 마우스가 오른쪽 버튼이 눌러진채로 마우스 이동할 때 호출됩니다.
        /// </summary>
        public abstract void OrbitEnd(DrawingPanel drawingPanel);

        /// <summary>
        /// 도면 패널에서 마우스가 이동될 때 호출됩니다.
        /// </summary>
        /// <param name="point">위치</param>
        public abstract void MouseMove(DrawingPanel drawingPanel, Point point);

        /// <summary>
        /// 도면 패널에서 마우스 커서가 밖으로 나갔을 때 호출됩니다.
        /// </summary>
        public abstract void MouseLeave(DrawingPanel drawingPanel);

        /// <summary>
        /// 도면 패널에서 마우스 커서를 특정 위치에 일정시간 머무르게 한 경우에 호출됩니다.
        /// </summary>
        public abstract void MouseHover(DrawingPanel drawingPanel);

        /// <summary>
        /// 도면 패널에서 키보드가 눌러질 때 호출됩니다.
        /// </summary>
        /// <param name="e">키보드용 인수</param>
        public abstract void KeyDown(DrawingPanel drawingPanel, KeyEventArgs e);

        /// <summary>
        /// 도면 패널에서 키보드가 눌러진 순간들어 호출됩니다.
        /// </summary>
        /// <param name="e">키보드용 인수</param>
        public abstract void KeyPress(DrawingPanel drawingPanel, KeyPressEventArgs e);

        /// <summary>
        /// 도면 패널에서 마우스 위치에서 커서를 설정합니다.
        /// </summary>
        /// <param name="point">위치</param>
        /// <param name="mouseEvent">마우스 이벤트 종류</param>
        public abstract void SetCursor(DrawingPanel drawingPanel, Point point, SetCursorMouseEvent mouseEvent);
        #endregion


        #region 활성화 뷰포트 이동

        /// <summary>
        /// 활성화 뷰포트를 인수의 도면 패널에서 인수 마우스 위치에 있는 객체로 변경합니다.
        /// </summary>
        public abstract void SetCurrentViewport(DrawingPanel drawingPanel, Point point);

        /// <summary>
        /// 인수의 도면 패널에서 인수 마우스 위치에 있는 객체가 뷰포트인 경우 스크롤 바를 사용할 수 있는가를 시험합니다.
        /// </summary>
        public abstract bool StartViewportScroll(DrawingPanel drawingPanel, Point point);

        /// <summary>
        /// 인수의 도면 패널이 현재 당해 마우스 위치의 차량・스크롤바를 사용해 스크롤합니다.
        /// </summary>
        public abstract void ViewportScroll(DrawingPanel drawingPanel, Point point1, Point point2);

        /// <summary>
        /// 인수의 도면 패널이 현재 당해 마우스 위치의 스크롤바의 상태를 리셋합니다.
        /// </summary>
        public abstract void ResetViewportScroll(DrawingPanel drawingPanel, Point point);

        /// <summary>
        /// 인수의 도면 패널이 현재 당해 마우스 위치의 스크롤바를 사용할 수 있는 상태를 종료합니다.
        /// </summary>
        public abstract void EndViewportScroll(DrawingPanel drawingPanel);
        #endregion


        /// <summary>
        /// 쉐이딩 위치를 이동합니다.
        /// </summary>
        /// <param name="vector">이동량 (미터단위, 기준좌표 Z=0m, y=0mm, x=0mm으로 원점에 앞쪽을 +의 값, 뒤쪽을 -의 값, 오른쪽을 +의 수, 왼쪽을 -의 값)</param>
        public abstract void MoveShadingPosition(DrawingPanel drawingPanel, Point vector);

        /// <summary>
        /// 타이틀에 현재 그림의 이름으로 변경를 통지합니다.
        /// </summary>
        public abstract void UpdateTitle();



        #region 커멘드
        /// <summary>
        /// 커멘드가 통지되었을 때 호출됩니다.
        /// </summary>
        /// <param name="id">커멘드 ID</param>
        public abstract void OnCommand(string id);

        /// <summary>
        /// 현재 상태에 대응하는 스크랩 커맨드를 반환합니다.
        /// </summary>
        public abstract string GetEscapeKeyCommand();

        /// <summary>
        /// 지정한 회수만 실행취소 조작을 하는 것을 통지합니다. 
        /// </summary>
        public abstract void Undo(int count);

        /// <summary>
        /// 지정한 회수만 다시실행 조작을 하는 것을 통지합니다. 
        /// </summary>
        public abstract void Redo(int count);

        /// <summary>
        /// 모든 다시실행 정보를 소실시켜 에디트 모드로 변경한 것을 통지합니다. 
        /// </summary>
        public abstract void ClearRedo();
        #endregion


        #region 엔티티 고정 색 변경
        /// <summary>
        /// 지정한 엔티티 ID의 색을 지정한 번호의 색으로 변경를 통지합니다.
        /// </summary>
        /// <remarks>
        /// 지정한 번호의 색을 -1로 할 수 있도록 변경할 수 있다.
        ///       ・-1 : 표시용 설정 색
        ///       ・  0 : 표시용 설정 객체의 레이어의 색
        ///       ・１: 원・정의 색
        /// </remarks>
        public abstract void SetEntityFixColor(UInt32Collection entityIDs, short color);

        /// <summary>
        /// 지정한 엔티티 ID의 색을 지정한 번호의 색으로 변경를 통지합니다.
        /// </summary>
        /// <remarks>
        /// 지정한 번호의 색을 -1로 할 수 있도록 변경할 수 있다.
        ///       ・-1 : 표시용 설정 색
        ///       ・  0 : 표시용 설정 객체의 레이어의 색
        ///       ・   1: 원・정의 색
        /// </remarks>
        public abstract void SetEntityFixColor(uint externalID, uint entityID, short color, bool isDrawingsComparison, bool forceFixColor, bool includeModule);

        /// <summary>
        /// 지정한 엔티티 ID의 색을 지정한 번호의 색으로 변경를 통지합니다.
        /// </summary>
        /// <remarks>
        /// 지정한 번호의 색을 -1로 할 수 있도록 변경할 수 있다.
        ///       ・-1 : 표시용 설정 색
        ///       ・  0 : 표시용 설정 객체의 레이어의 색
        ///       ・   1: 원・정의 색
        /// </remarks>
        public abstract void SetEntityFixColor(uint externalID, uint entityID, short color, bool isDrawingsComparison, bool forceFixColor);

        /// <summary>
        /// 지정한 엔티티 ID의 색을 지정한 번호의 색으로 변경를 통지합니다.
        /// </summary>
        /// <remarks>
        /// 지정한 번호의 색을 -1로 할 수 있도록 변경할 수 있다.
        ///       ・-1 : 표시용 설정 색
        ///       ・  0 : 표시용 설정 객체의 레이어의 색
        ///       ・   1: 원・정의 색
        /// </remarks>
        public abstract void SetEntityFixColor(uint externalID, uint entityID, short color, bool isDrawingsComparison);

        /// <summary>
        /// 지정한 엔티티 ID의 색을 지정한 번호의 색으로 변경를 통지합니다.
        /// </summary>
        /// <remarks>
        /// 지정한 번호의 색을 -1로 할 수 있도록 변경할 수 있다.
        ///       ・-1 : 표시용 설정 색
        ///       ・  0 : 표시용 설정 객체의 레이어의 색
        ///       ・   1: 원・정의 색
        /// </remarks>
        public abstract void SetEntityFixColor(uint externalID, uint entityID, short color);

        /// <summary>
        /// 지정한 엔티티 ID의 색을 지정한 번호의 색으로 변경를 통지합니다.
        /// </summary>
        /// <remarks>
        /// 지정한 번호의 색을 -1로 할 수 있도록 변경할 수 있다.
        ///       ・-1 : 표시용 설정 색
        ///       ・  0 : 표시용 설정 객체의 레이어의 색
        ///       ・   1: 원・정의 색
        /// </remarks>
        public abstract void SetEntityFixColor(uint entityID, short color);

        /// <summary>
        /// 지정한 그림의 각 엔티티 색을 독자적으로 정한 표시용 색을 사용할 수 있도록 변경합니다.
        /// </summary>
        public abstract void ReSetEntityFixColor();
        #endregion


        #region 부품 기타 비표시용 엔티티 삭제 등 관련

        /// <summary>
        /// 지정한 DB의 방식을 3D 방식에서 방 방식으로 변환합니다.
        /// </summary>
        public abstract void DatabaseConvertForExternal(object externalDatabase);

        /// <summary>
        /// CaltaNoBIM 정형 매크로용 BIM 참조 데이터 부품으로 변경하는 외부를 통지합니다.
        /// </summary>
        public abstract void CaltaNoBimReferenceColorForExternal(object externalDatabase);

        /// <summary>
        /// CaltaNoBIM 정형 매크로용 기타 비표시용 객체 삭제합니다.
        /// </summary>
        public abstract void DeleteInvisibleEntitiesForExternal(object externalDatabase);

        /// <summary>
        /// CaltaNoBIM 정형 매크로용 엔티티 변경합니다.
        /// </summary>
        public abstract void ExchangeFloorForExternal(object externalDatabase);

        /// <summary>
        /// 모델링 객체를 해석 객체인 형상에 변환합니다.
        /// </summary>
        public abstract void RotateForExternal(object externalDatabase);

        /// <summary>
        /// CaltaNoBIM 정형 매크로용 속성 컬럼명 변경 엔티티 재배치
        /// </summary>
        public abstract void UpdateExternalPropertyForExternal(object externalDatabase);

        /// <summary>
        /// 지정한 입력 파일을 CaltaNoBIM 정형 매크로 사용할 수있게 한 상태로 읽는다.
        /// </summary>
        public abstract bool ImportExternal(object externalDatabase, ExternalReferenceSetting.Item item, bool forceUseCacheFile);

        /// <summary>
        /// 지정한 입력 파일을 CaltaNoBIM 정형 매크로 사용할 수있게 한 상태로 읽는다.
        /// </summary>
        public abstract bool ImportExternal(object externalDatabase, ExternalReferenceSetting.Item item);
        #endregion

        #region 선택

        /// <summary>
        /// 현재 그림의 직전에 선택하거나 선택외(1개)의 엔티티 패널을 표시합니다.
        /// </summary>
        public abstract void ShowSelectEntityPanel();

        /// <summary>
        /// 현재 그림의 최후의 선택용 커맨드에서 선택한 점 패널를 표시합니다.
        /// </summary>
        public abstract void ShowSelectPointPanel();
        #endregion


        #region 외부 패널

        /// <summary>
        /// 레이어 탭별 불 투명도 설정을 반환합니다.
        /// </summary>
        public abstract Opacities GetLayerOpacities();


        /// <summary>
        /// 외부 탭별 불 투명도 설정을 반환합니다.
        /// </summary>
        public abstract ExternalOpacities GetExternalLayerOpacities();



        /// <summary>
        /// 도면 최상층 중최저를 계산하고 부품 테두리 표시용 설정에 반영합니다.
        /// </summary>
        public abstract void UpdateLiftingHeight();

        /// <summary>
        /// 도면 최상층 중최저를 계산하고 충별 환산 한계 정적 압력 계산 설정에 반영합니다.
        /// </summary>
        public abstract void UpdateStaticPressure();
        #endregion


        #region 제연구역 경계엔티티

        /// <summary>
        /// 현재 존재하는 제연구역 경계 엔티티 식별키를 구합니다
        /// </summary>
        public abstract EntityKeys GetSmokeExhaustEdgeEntityKeys();

        /// <summary>
        /// enabledOnly false: every smoke exhaust diffuser, also those whose smoke exhaust area is off (callers count them per area, area 0 included).
        /// </summary>
        public abstract EntityKeys GetSmokeExhaustEdgeEntityKeys(bool enabledOnly);
        #endregion


        #region 지정한 엔티티ID 정보

        /// <summary>
        /// 지정한 엔티티 ID의 엔티티을 표시합니까? 
        /// </summary>
        /// <remarks>
        /// 표시할 것인가는 다음의 모든 조건으로 판정되므로 통상의 화면 표시이라면 이에 따르는 것으로 해 주십시오.
        /// ・그려져 신엔티티
        /// ・3계통이 아니다
        /// 
        /// 표시할 수 있을지 여부는 위치를 포함하므로 Z 기준 AABB가 필요해집니다.
        /// </remarks>
        public abstract bool IsDrawEntity(uint externalID, uint id, Viewport viewport);

        /// <summary>
        /// 데이터 베이스의 대구분명을 반환합니다.
        /// </summary>
        public abstract string GetLayerKubunName(uint externalID, uint id);

        /// <summary>
        /// 데이터 베이스의 소구분 그룹명을 반환합니다.
        /// </summary>
        public abstract string GetLayerDivisionGroupName(uint externalID, uint id);
        #endregion


        #region 도면 현재 상태를 레스터 이미지하여 반환합니다.

        /// <summary>
        /// 도면 현재 상태를 레스터 이미지하여 반환합니다.
        /// </summary>
        /// <param name="drawingPanel">도면 판</param>
        /// <param name="paperRange">용지 범위(물력좌표계)</param>
        /// <param name="bitmapSize">비트맵 사이즈</param>
        /// <returns>캡쳐 위치</returns>
        public abstract Bitmap Capture(DrawingPanel drawingPanel, RectangleF paperRange, Size bitmapSize);
        #endregion

        #region 레이어 비교판

        /// <summary>
        ///　레이어 비교판을 구합니다.
        /// </summary>
        public abstract LayerComparer GetLayerComparer(int layerTabNo);

        /// <summary>
        /// 레이어 그룹 정보를 반환합니다.
        /// </summary>
        public abstract LayerGroups GetLayerGroups();
        #endregion


        #region 「조각 모드 전환」

        /// <summary>
        /// 지정한 점으로 좌표계와 시점위치를 이동합니다.
        /// </summary>
        public abstract void LookAt(ValleLia.Math.Point point, bool model, bool animation);

        /// <summary>
        /// 지정한 범위에 맞추도록 좌표계와 시점위치를 이동합니다.
        /// </summary>
        public abstract void LookAt(DrawEntityRangeInfo info);
        #endregion


        #region 「엔티티 선택」

        /// <summary>
        /// 지정한 엔티티ID를 선택합니다.
        /// </summary>
        public abstract void SelectEntity(uint externalID, uint entityID);

        /// <summary>
        /// 명세서・면성명서에서 지정된 엔티티를 선택하고 왼쪽추종을 시킨다.
        /// </summary>
        public abstract void SelectEntitiesFromShadingPanel(IEnumerable<EntityKey> keys, EntityKey trackerKey);
        #endregion


        #region 「CaltaNoBIM 명세서」

        /// <summary>
        /// 명세서 커서를 구합니다.
        /// </summary>
        public abstract string GetShadingSelectCursorKey();
        #endregion

        #region 주석
        /// <summary>
        /// 주석 대상 데이터를 엔티티 ID에서 구합니다.
        /// </summary>
        /// <returns>성공여부</returns>
        public abstract bool GetSceneCommentTargetData(uint externalID, uint entityID, SceneCommentTargetData data);

        /// <summary>
        /// 주석 대상 엔티티로부터 GUID 를 얻습니다.
        /// </summary>
        public abstract bool GetSceneComponentsGUID(uint externalID, uint entityID, ref string guid);

        /// <summary>
        /// 주석 대상 엔티티ID을 GUID로부터 구합니다.
        /// </summary>
        public abstract SceneCommentTargetEntityIDsDictionary GetEntityIDsFromGUID(string guid);
        #endregion

        #region 디버그 싸이클 화살표 표시
        /// <summary>
        /// 싸이클 화살표 표시용의 엔티티를 반환한다 (싸이클 중의 경우).
        /// </summary>
        public abstract EntityKey GetTrackerParamEntityID(bool force);
        #endregion

        #region 부품검색 고무줄 표시용 부품 컨테이너 ID
        /// <summary>
        /// 부품검색 고무줄 표시용 부품 컨테이너를 표시하지 않게 합니다.
        /// </summary>
        public abstract void HideRubberOfPartsSearch(bool hide);

        /// <summary>
        /// Counterpart of HideRubberOfPartsSearch for the pickup rubber set by SetPickupRubberItem.
        /// True hides the display and false shows it again, so calls should come in pairs to
        /// restore the earlier state.
        /// </summary>
        public abstract void HideRubberOfPickup(bool hide);

        /// <summary>
        /// Counterpart of HideRubberOfPartsSearch for the marker placement rubber set by
        /// SetMarkerRubberItem. True hides it and false shows it again.
        /// </summary>
        public abstract void HideRubberOfMarker(bool hide);

        #endregion

        #region 엔티티 트리용의 설정 정보
        /// <summary>
        /// 엔티티 트리 설정
        /// </summary>
        public abstract EntityTreePropertyValues GetEntityTreePropertyValues(EntityTreeSetting entityTreeSetting, bool progress);

        /// <summary>
        /// 엔티티의 파라미터를 엔티티 트리용의 설정 정보로 취득한다.
        /// </summary>
        public abstract System.Collections.Generic.Dictionary<EntityKey, SettingsProvider> GetEntityTreeParametersDictionary(EntityKeys keys, string[] strParamKeys, MatchingExpression[] filters, bool progress);

        /// <summary>
        /// 엔티티의 파라미터를 엔티티 트리용의 설정 정보로 취득한다.
        /// </summary>
        public abstract SettingsProvider GetEntityTreeParameters(bool settingToExternal, uint externalID, uint entityID, String[] strParamKeys, ElectricCircuitTypeSetting circuitTypeSetting);

        /// <summary>
        /// 엔티티 트리용의 설정 정보를 로드한다
        /// </summary>
        public abstract void EntityTreeSettingsLoad();

        /// <summary>
        /// Loads entity tree settings for external references, separately from
        /// EntityTreeSettingsLoad, which covers this document. Settings that depend on external
        /// data can only be read after the external reference has been loaded, so call this after
        /// ImportExternal or the external load step.
        /// </summary>
        public abstract void EntityTreeExternalSettingsLoad();

        /// <summary>
        /// 엔티티 트리용의 설정 정보를 저장한다
        /// </summary>
        public abstract void EntityTreeSettingsSave();

        /// <summary>
        /// 엔티티 트리에서의 2계통 쌍 엔티티 키를 엔티트트리의 키로 변환하는 딕셔너리를 작성합니다
        /// </summary>
        public abstract System.Collections.Generic.Dictionary<EntityKey, EntityKey> GetDoubleToSingleDictionary();

        /// <summary>
        /// Returns entity tree settings prepared by the implementation for use, as opposed to the
        /// raw values handled by EntityTreeSettingsLoad and EntityTreeSettingsSave. Treat the
        /// result as derived data: saving should still go through EntityTreeSettingsSave.
        /// </summary>
        public abstract EntityTreeSettings GetOptimizedEntityTreeSettings();
        #endregion
        #region TryGetParameterFromEntity用API
        /// <summary>
        /// 指定したエンティティのキーが、存在しているかを調べます
        /// </summary>
        public abstract bool ContainsEntity(uint externalID, uint entityID);

        /// <summary>
        /// 指定したパラメータ名のパラメータ値を取得します。
        /// 指定したグループIDのアイテムのパラメータを取得する場合は、グループIDを指定してください。
        /// 見つからなかった場合は、valueは空文字となり、falseが返ります。
        /// </summary>
        public abstract bool TryGetParameterFromEntity(EntityKey entityKey, string parameterName, ref string value);

        /// <summary>
        /// 指定したエンティティのバウンディングボックスを取得します
        /// 指定したグループIDのアイテムのバウンディングボックスを取得する場合は、グループIDを指定してください。
        /// 見つからなかった場合は、boundignBoxはnullとなり、falseが返ります。
        /// </summary>
        public abstract bool TryGetBoundingBoxFromEntity(EntityKey entityKey, ref ValleLia.Math.Box boundignBox);

        /// <summary>
        /// 指定したエンティティ(SP_BIM Ver.4.3用)のbm_objidを返す
        /// TryGetParameterを代わりに使う方が良い。
        /// </summary>
        public abstract UInt32 TryGetContainerID(EntityKey entityKey);

        /// <summary>
        /// 指定したエンティティが流向逆転のものかを取得する
        /// </summary>
        public abstract bool TryGetPurposeIsFlowReverse(EntityKey entityKey, ref bool purposeIsFlowReverse);

        #endregion

        #region チェックモードの設定
        /// <summary>
        /// チェックモードの設定を保存する
        /// </summary>
        public abstract void SaveCheckModeSettings(CheckModeSetting checkModeSetting);

        /// <summary>
        /// チェックモード設定で描画するエンティティを更新する
        /// </summary>
        public abstract void UpdateDrawEntityForCheckModeSettings();

        #endregion
        #region エンティティツリーの画面へ通知
        /// <summary>
        /// エンティティツリー画面を更新する
        /// </summary>
        /// <remarks>NOTE:操作に応じて頻繁に呼ばれる</remarks>
        public abstract void UpdateEntityTreePanel(UInt32Collection updateIds, UInt32Collection deleteIds, EntityKeys relatedEntityKeys);

        /// <summary>
        /// エンティティツリー画面を更新する
        /// </summary>
        /// <remarks>
        /// NOTE:UpdateEntityTreePanel(UInt32Collection updateIds, UInt32Collection deleteIds)よりも呼ばれる回数が少ない
        /// 実装側で、特殊な処理を行うために用いる。（UpdateEntityTreePanel(UInt32Collection updateIds, UInt32Collection deleteIds)でも良い）
        /// </remarks>
        public abstract void UpdateEntityTreePanel();
        #endregion

        #region ゾーン情報の取得
        /// <summary>
        /// 指定したゾーンのゾーン設定情報を返す
        /// </summary>
        /// <remarks>
        /// isExternalをtrueで呼ぶ場合は、LoadExternalをしてから呼ぶ事
        /// </remarks>
        public abstract ZoneSetting GetZoneSetting(bool isExternal, uint externalID);

        /// <summary>
        /// This drawing's zone settings, with the external references' merged in when isExternal.
        /// </summary>
        public ZoneSetting GetZoneSetting(bool isExternal)
        {
            return GetZoneSetting(isExternal, 0);
        }

        /// <summary>
        /// 指定したゾーンのカスタムプロパティ設定情報を返す
        /// </summary>
        /// <remarks>
        /// isExternalをtrueで呼ぶ場合は、LoadExternalをしてから呼ぶ事
        /// </remarks>
        public abstract CustomPropertySettings GetCustomPropertySettings(bool isExternal, uint externalID);

        /// <summary>
        /// This drawing's custom property settings, with the external references' added when isExternal.
        /// </summary>
        public CustomPropertySettings GetCustomPropertySettings(bool isExternal)
        {
            return GetCustomPropertySettings(isExternal, 0);
        }

        /// <summary>
        /// 指定したゾーンのカスタムプロパティ色設定情報を返す(アプリで色設定されたデータのみ）
        /// </summary>
        /// <remarks>
        /// isExternalをtrueで呼ぶ場合は、LoadExternalをしてから呼ぶ事
        /// </remarks>
        public abstract CheckCustomPropertyColorSettings GetCustomPropertyColorSettings(bool isExternal, uint externalID);

        /// <summary>
        /// 指定したデータベースが持つ層名リストを返す
        /// </summary>
        public abstract System.Collections.Generic.List<string> GetFloorNames(bool isExternal, uint externalID);

        /// <summary>
        /// 指定したプロダクトが持つゾーン名リストを返す
        /// </summary>
        /// <remarks>
        /// プロダクトが持つゾーン名は層ではないが、コンパイル済みプロダクトの場合は、互換性維持のため
        /// この関数で層名リストとして返す。
        /// プロダクトの場合、isExternalをtrueで呼ぶ場合は、LoadExternalをしてから呼ぶ事
        /// </remarks>
        public abstract System.Collections.Generic.List<string> GetLayerNames(bool isExternal, uint externalID);

        /// <summary>
        /// リストアップの目的名のリストを取得する
        /// </summary>
        /// <remarks>
        /// データベースからリストアップの目的データを取り出すが、システムで決められている目的・使用者毎に決められて
        /// いる目的を特定できるようにし、一つのリストで区別してデータを返す。
        /// </remarks>
        public abstract System.Collections.Generic.List<string> GetPurposeNames(bool isExternal, uint externalID, bool isSystem);

        /// <summary>
        /// 指定したゾーンのカスタムプロパティ色設定情報を返す
        /// </summary>
        /// <returns>カスタムプロパティの色設定。カスタムプロパティの色指定が存在しない場合は、
        /// ・層別、５分類、１３分類ではプロダクト設定を層設定として返す。
        /// ・DBXファイルの場合は、層設定は、現在の設定画面の初期化時に準備されるので、nullを返す。
        /// </returns>
        /// <remarks>
        /// isExternalをtrueで呼ぶ場合は、LoadExternalをしてから呼ぶ事
        /// 本当に値を返すべき箇所なのかが見にくくなるので、あまり使わず、
        /// GetCustomPropertyColorSettings(bool isExternal, uint externalID)を使う。
        /// </remarks>
        public abstract CheckCustomPropertyColorSettings GetCustomPropertyColorSettingsOrg(bool isExternal, uint externalID);

        /// <summary>
        /// データベースに登録されていない外部参照を含む、現在表示対象となっている外部参照が持つカスタムプロパティ名を返す
        /// </summary>
        public abstract LoadedExternalPropertyNames GetLoadedExternalCustomPropertyNames();

        /// <summary>
        /// 主レイヤー用のID変換辞書を作る
        /// </summary>
        /// <remarks>
        /// 「名前 --> ID」に変換する辞書を返す
        /// ・データベースから、名前とIDを取得して、LayerNameToLayerIdConverter クラスを作成する
        /// ・注）
        ///   以下の場合にnullを返して何もしない
        ///   ～データベースにデータがない/bm_tbl_layersにIDがない/"系統を考慮しない"の場合
        ///   （機器比較のケースで使用されるのに系統を考慮しないのは矛盾しているため）
        /// </remarks>
        public abstract NameToIdConverterDictionary GetLayerNameToLayerIdConverters();

        /// <summary>
        /// 盤名の一覧
        /// </summary>
        public abstract System.Collections.Generic.List<string> GetElectricBoardNames();
        #endregion

        #region コマンド中断処理
        /// <summary>
        /// コマンドが通知されたときに呼ばれる
        /// </summary>
        /// <param name="id">コマンドID</param>
        public abstract void OnInterruptCommand(string id);
        #endregion

        #region 画像コメント（マーカー）

        /// <summary>
        /// マーカー表示（エンティティ配置してくるものを表示）
        /// </summary>
        public abstract void UpdateMarkerPanel(UInt32Collection ids);

        /// <summary>
        /// Pin positions for the marker add dialog of the given marker. Each entry pairs a uint
        /// identifier with a point in model coordinates. The list may be empty when the marker has
        /// no pins.
        /// </summary>
        public abstract System.Collections.Generic.List<System.Tuple<uint, ValleLia.Math.Point>> GetPinPositionsForMarkerAddDlg(uint markerID);
        /// <summary>
        /// Target entities for the marker add dialog of the given marker. Each entry pairs the
        /// entity key with a display string. The list may be empty when nothing is linked.
        /// </summary>
        public abstract System.Collections.Generic.List<System.Tuple<EntityKey, string>> GetTargetEntitiesForMarkerAddDlg(uint markerID);
        /// <summary>
        /// Scene list for markers. Each entry is a tuple of three strings whose meaning is set by
        /// the implementation, so callers must keep the element order used here.
        /// </summary>
        public abstract System.Collections.Generic.List<System.Tuple<string, string, string>> GetCGScenesForMarker();

        /// <summary>
        /// Entities linked to a marker. includeShapes adds the marker's own shape entities, and
        /// includeTargetEntities adds the entities the marker points at. With both false, the
        /// result may hold neither kind.
        /// </summary>
        public abstract EntityKeys GetMarkerLinkedEntities(uint markerID, bool includeShapes, bool includeTargetEntities);
        /// <summary>
        /// Returns every marker pin item in the document, across all markers rather than for a
        /// single marker ID.
        /// </summary>
        public abstract MarkerPinItems GetMarkerPinItems();

        /// <summary>
        /// Property items shown for the pins of one marker. The list may be empty for a marker that
        /// has no pins.
        /// </summary>
        public abstract List<MarkerPinPropertyItem> GetMarkerPinPropertyItems(uint markerID);

        /// <summary>
        /// Brings the pin entities of the given marker to the front so they draw above other
        /// entities. After calling this, request a redraw (SetRedrawLayout) for the change to
        /// appear on screen.
        /// </summary>
        public abstract void EntityToFrontForPins(UInt32 markerID);

        /// <summary>
        /// Gathers marker information from the document. Run this before the marker queries above
        /// if marker entities may have changed since the last collection; otherwise those queries
        /// may return stale results.
        /// </summary>
        public abstract void CollectMarkerInfo();

        /// <summary>
        /// Marker titles keyed by entity. Each entry pairs the marker's entity key with its title
        /// string.
        /// </summary>
        public abstract List<Tuple<EntityKey, string>> GetMarkerTitleForDordeNo();

        #endregion

        #region 現場支援（工程管理）
        /// <summary>
        /// 工程管理
        /// </summary>
        public abstract void ProgressManagementLoad();
        /// <summary>
        /// Gets the date range for the progress management slider from the named parameter. The
        /// dates come back through ref parameters. The return value says whether a range was found;
        /// when it is false, do not use startTime and endTime, because they may hold the caller's
        /// input values unchanged.
        /// </summary>
        public abstract bool GetProgressManagementSliderRange(string parameterName, ref DateTime startTime, ref DateTime endTime);
        #endregion

        #region 実面積証明
        /// <summary>
        /// Sets one room specification property by name and string value. The return value reports
        /// whether it succeeded; false means the name was not accepted or the value was not
        /// applied.
        /// </summary>
        public abstract bool SetRoomSpecificationProperty(string name, string value);
        /// <summary>
        /// Room specification setting for the given external reference, picked by classification
        /// index. The matching data grid view setting below takes the classification as a name
        /// instead, so use the correct form for each call.
        /// </summary>
        public abstract RoomSpecificationSetting GetRoomSpecificationSettingWithExternal(uint externalId, int classificationIndex);
        /// <summary>
        /// Data grid view layout for room specification in the given external reference, picked by
        /// classification name.
        /// </summary>
        public abstract RoomSpecificationDataGridViewSetting GetRoomSpecificationDataGridViewSettingWithExternal(uint externalId, string classification);
        /// <summary>
        /// 部屋の一覧を返す
        /// </summary>
        public abstract List<Zone> GetRoomList(bool isContainExternal);

        /// <summary>
        /// Finds the room (zone) that corresponds to the given entity key. Check the result for
        /// null, which means no room matches.
        /// </summary>
        public abstract Zone FindRoom(EntityKey entityKey);
        #endregion
        #region 干渉チェック
        /// <summary>
        /// 干渉チェックが有効なエンティティかどうか
        /// </summary>
        public abstract bool IsEnabledAvoidingInterference(UInt32Collection ids, string arg);
        #endregion
        #region CaltaNo 定形CC用設定変更通知
        /// <summary>
        /// Tells the document that the interference check settings have changed. Call this after
        /// changing those settings so the implementation can update its state and the
        /// InterferencePanel display to match.
        /// </summary>
        public abstract void InterferenceSettingChanged();
        #endregion
        #region CaltaNo 定形CC用エンティティパスコード文字列が入るかどうかを判定
        /// <summary>
        /// spBIMの場合は、常にtrueを返却するので、既存処理は100%同じ動作となる。
        /// </summary>
        public abstract bool IsEnableParsCodeEntity(EntityInfo info);
        /// <summary>
        /// spBIMの場合は、常にtrueを返却するので、既存処理は100%同じ動作となる。
        /// </summary>
        public abstract bool IsEnableCaltaNoBimProperties();
        #endregion
    }
}
