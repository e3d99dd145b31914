using System;
using System.Runtime.InteropServices;

using ValleLia.Tools;

namespace ValleLia.Commands.Debug
{
    /// <summary>
    /// 엔티티를 대상으로 같은 트리(Branch) 상에 존재하는 엔티티를 식별아이디로 찾는 명령입니다.
    /// </summary>
    public class FindBranchEntities : ValleLia.Commands.FacilityCommand
    {
        SelectEntity cmdSelectEntity;

        /// <summary>
        /// ValleLia_Command_Debug_FindBranchEntities 클래스를 생성합니다.
        /// </summary>
        public FindBranchEntities()
        {
        }

        /// <summary>
        /// 명령을 초기화하고, 명령 클래스의 변수에 선택 명령 정보를 대입합니다.
        /// </summary>
        /// <param name="cmd">명령을 구성하는 명령 부분 문자열입니다. 의미는 명령 이름과 같습니다.</param>
        /// <param name="args">명령을 구성하는 인수 부분 문자열입니다. 의미는 명령 인수와 같습니다.</param>
        /// <param name="selectEntity">엔티티 선택 정보를 가진 ‘SelectEntity’ 형식의 클래스입니다.</param>
        /// <returns>
        /// 명령이 초기화 되었으면 ‘true’를 면환합니다.
        /// </returns>
        [return:MarshalAs(UnmanagedType.U1)]
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // The selection handed in here is the one later picks fill; OnStart relies on this
            // field being set before it runs.
            this.cmdSelectEntity = selectEntity;
            // Starting from an empty selection means entities picked before the command do not
            // trigger a search.
            selectEntity.Clear();
            // Keeps this command object reachable until this point of the call.
            GC.KeepAlive(this);

            return true;
        }

        /// <summary>
        /// 명령이 시작될 때 한 번 호출됩니다.
        /// </summary>
        public override void OnStart()
        {
            // Routes the user's picks into the stored selection, which is what
            // OnSelectChangedEntity reads.
            this.SelectItem = this.cmdSelectEntity;
        }

        /// <summary>
        /// 명령이 끝날 때 한 번 호출됩니다.
        /// </summary>
        public override void OnEnd()
        {
            // Blinking is cleared on exit so no highlight outlives the command.
            this.Document.ClearBlinkEntities();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 명령을 실행하는 대화 형태가 변할 때 호출됩니다.
        /// 확인,뒤로 버튼이 있는 형태에서 이 버튼들이 없는 형태로 변화할 때 호출됩니다. 
        /// 일반적으로 키보드 방향키, 키 입력 등이 일어날 때 호출됩니다.
        /// </summary>
        public override void OnModeChanged()
        {
        }

        /// <summary>
        /// 확인 버튼이 눌리면 명령을 종료합니다.
        /// </summary>
        public override void OnEnter()
        {
            // The confirm button only ends the command; the results are already shown while
            // picking.
            base.CommandEnd();
        }

        /// <summary>
        /// 확인 버튼의 활성화(Enabled) 상태를 설정하는 메서드 입니다.
        /// </summary>
        /// <param name="status">
        /// 확인, 뒤로 버튼의 활성화(Enabled) 상태와 메시지 텍스트를 가진 ‘CommandStatus’ 형식의 클래스입니다.
        /// </param>
        public override void OnEnterStatus(Tools.CommandStatus status)
        {
            // Confirm is always enabled, even with nothing picked.
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 뒤로(Back) 버튼이 눌렸을 때 호출됩니다.
        /// </summary>
        public override void OnBack()
        {
        }

        /// <summary>
        /// 뒤로 버튼의 활성화(Enabled) 상태를 설정하는 메서드 입니다.
        /// </summary>
        /// <param name="status">
        /// 뒤로 버튼의 활성화(Enabled) 상태와 메시지 텍스트를 가진 ‘CommandStatus’ 형식의 클래스입니다.
        /// </param>
        public override void OnBackStatus(Tools.CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 명령 'Find Branch Entities'이 구동되는 조건에서  그려진 엔티티를 마우스로 선택하면 선택된 엔티티와 같이
        /// 트리(Branch) 상에 존재하는 엔티티를 블링킹(Blinking)으로 표시합니다.  사용자는 이 표시를 보고 선택된
        /// 엔티티의 트리적 경로를 확인할 수 있습니다.
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            // Blinking from the previous pick is cleared first, so an emptied selection also
            // leaves nothing blinking.
            this.Document.ClearBlinkEntities();
            // With no entities picked there is nothing to search, and the command just waits for
            // the next pick.
            if (this.cmdSelectEntity.Count == 0)
            {
                return;
            }

            // The branch search takes the ids of every picked entity at once, so several picks
            // give one combined result.
            UInt32Collection selectEntityIDs = this.FindBranchEntityIDs(this.cmdSelectEntity.GetEntities().ToIDArray());

            var entityIDDic = new UInt32CollectionDictionary();
            foreach (uint id in selectEntityIDs)
            {
                // Every id goes under key 0, so the whole result blinks as one group.
                entityIDDic.Add(0, id);
            }

            // The blink set is replaced only after the full id list is built.
            this.Document.SetBlinkEntities(entityIDDic, false);
            base.NonEntityTreeBlinkOFF = true;
        }
    }
}
