#!/usr/bin/env python3
"""Makes the .resx layout of designer views whose .resx the tree lacks.

Each part's .csproj lists such views as <EmptyView Include="Namespace.Class" />. For each listed view of the
parts named on the command line (default: every part with EmptyView lines), this script reads the view's
InitializeComponent (in whichever file of the part holds it), and writes <Class>.resx beside that file:
every control that ApplyResources places gets a Location and Size inside its parent, in the order the
designer adds it, none covering another (a rule line, a label painted dark with no text, one pixel
across its parent); the view itself a size that holds them; texts come from the code that sets them,
the command list (Files/CommandInfos.xml) for a CommandButton's Command, else the control's
name. It then replaces the view's <EmptyView> line by an <EmbeddedResource> line with the manifest name
ComponentResourceManager looks up, and turns on the pre-serialized resources build in that part.

    python3 tools/make_view_resx.py [PART ...]      e.g. 021 006 011

Re-running it regenerates the same files (views already turned into EmbeddedResource lines are made again).
"""
import os
import re
import sys
import xml.sax.saxutils as su

ROOT = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))
MARK = 'tools/make_view_resx.py'

# ---------------------------------------------------------------- source index

def read(path):
    with open(path, encoding='utf-8-sig', errors='replace') as f:
        return f.read()


def part_dir(num):
    for d in sorted(os.listdir(ROOT)):
        if d.startswith(num + '_') and os.path.isdir(os.path.join(ROOT, d)):
            return d
    raise SystemExit('no part ' + num)


def cs_files(pdir):
    out = []
    for base, dirs, files in os.walk(os.path.join(ROOT, pdir)):
        dirs[:] = [d for d in dirs if d not in ('obj', 'bin')]
        for f in files:
            if f.endswith('.cs'):
                out.append(os.path.join(base, f))
    return sorted(out)


BASES = {}          # short class name -> short base name (first seen)
RIBBON_PANELS = set()


def index_classes():
    for d in sorted(os.listdir(ROOT)):
        if not re.match(r'\d\d\d_', d):
            continue
        for f in cs_files(d):
            for m in re.finditer(r'\bclass\s+(\w+)\s*(?:<[^>]*>)?\s*:\s*([\w.]+)([^{]*)', read(f)):
                BASES.setdefault(m.group(1), m.group(2).split('.')[-1])
                if 'IRibbonItemPanel' in m.group(2) + m.group(3):
                    RIBBON_PANELS.add(m.group(1))


def kind_of(typ):
    """The layout kind of a control type, walking the class index up to a known base."""
    seen = set()
    t = typ.split('.')[-1]
    while t and t not in seen:
        seen.add(t)
        k = KINDS.get(t)
        if k:
            return k
        t = BASES.get(t)
    t = typ.split('.')[-1]
    if t.endswith('ColumnHeader'):
        return 'column'
    if t.endswith('Column'):
        return 'gridcolumn'
    if t.startswith('ToolStrip') and t not in ('ToolStrip', 'ToolStripContainer'):
        return 'item'
    return 'other'


KINDS = {
    'CommandButton': 'cmdbutton', 'CommandSplitButton': 'cmdbutton', 'CommandListButton': 'cmdbutton',
    'FlatComboBox': 'input', 'FlatRadioButton': 'flatbutton', 'FlatButton': 'flatbutton', 'SplitFlatButton': 'flatbutton',
    'HelpIcon': 'icon', 'ImageButton': 'icon', 'ImageCheckButton': 'icon', 'CloseButton': 'icon',
    'TextBoxWithHeadline': 'headline', 'ComboBoxWithHeadline': 'headline', 'ValueBox': 'input',
    'LinkLabel': 'label', 'Label': 'label',
    'CheckBox': 'check', 'RadioButton': 'check', 'Button': 'button',
    'GroupBox': 'group', 'TabControl': 'tabs', 'TabPage': 'page', 'SplitContainer': 'split',
    'Panel': 'panel', 'FlowLayoutPanel': 'panel', 'TableLayoutPanel': 'panel', 'UserControl': 'panel', 'Form': 'panel',
    'DataGridView': 'big', 'ListView': 'big', 'TreeView': 'big', 'RichTextBox': 'big', 'WebBrowser': 'big',
    'ListBox': 'list', 'CheckedListBox': 'list',
    'TextBox': 'input', 'MaskedTextBox': 'input', 'ComboBox': 'input', 'NumericUpDown': 'small', 'DateTimePicker': 'input',
    'PictureBox': 'picture', 'TrackBar': 'track', 'ProgressBar': 'input', 'HScrollBar': 'input', 'VScrollBar': 'vscroll',
    'ToolStrip': 'strip', 'MenuStrip': 'strip', 'StatusStrip': 'strip', 'ContextMenuStrip': 'none',
    'ToolStripItem': 'item', 'ColumnHeader': 'column', 'DataGridViewColumn': 'gridcolumn', 'DataGridViewBand': 'gridcolumn',
    'ToolTip': 'none', 'ImageList': 'none', 'Timer': 'none', 'Component': 'none', 'CommonDialog': 'none',
}

# ---------------------------------------------------------------- texts

COMMANDS = {}
CONSTS = {}


def index_texts():
    f = os.path.join(ROOT, '021_ValleLia', 'Files', 'CommandInfos.xml')
    for m in re.finditer(r'<CommandInfo Name="([^"]*)" ID="([^"]*)"', read(f)):
        COMMANDS.setdefault(m.group(2), su.unescape(m.group(1), {'&quot;': '"'}))
    # LanguageText constants, by "Class.Const" (the tail of the names the code writes)
    for d in sorted(os.listdir(ROOT)):
        if not re.match(r'\d\d\d_', d):
            continue
        for f in cs_files(d):
            if 'LanguageText' not in os.path.basename(f) and not d.startswith('030_'):
                continue
            text = read(f)
            stack = []
            for m in re.finditer(r'class\s+(\w+)|const\s+[Ss]tring\s+(\w+)\s*=\s*"((?:[^"\\]|\\.)*)"|([{}])', text):
                if m.group(1):
                    stack.append(('pending', m.group(1)))
                elif m.group(2):
                    cls = [n for k, n in stack if k == 'class']
                    if cls:
                        CONSTS.setdefault(cls[-1] + '.' + m.group(2), unescape_cs(m.group(3)))
                elif m.group(4) == '{':
                    if stack and stack[-1][0] == 'pending':
                        stack[-1] = ('class', stack[-1][1])
                    else:
                        stack.append(('block', ''))
                elif stack:
                    stack.pop()


def unescape_cs(s):
    return re.sub(r'\\(.)', lambda m: {'n': '\n', 't': '\t', 'r': ''}.get(m.group(1), m.group(1)), s)


def text_width(s):
    w = 0
    for line in (s or '').split('\n'):
        lw = sum(13 if ord(c) > 0x2000 else 8 for c in line)
        w = max(w, lw)
    return w


def text_lines(s):
    return max(1, len((s or '').split('\n')))


AFFIXES = ['toolStripMenuItem', 'ToolStripMenuItem', 'menuItem', 'MenuItem', 'columnHeader', 'ColumnHeader',
           'radioButton', 'RadioButton', 'checkBox', 'CheckBox', 'groupBox', 'GroupBox', 'tabPage', 'TabPage',
           'button', 'Button', 'label', 'Label', 'column', 'Column', 'btn', 'Btn', 'lbl', 'Lbl', 'chk', 'Chk',
           'rdo', 'Rdo', 'radio', 'Radio', 'check', 'Check', 'group', 'Group', 'page', 'Page', 'col', 'Col',
           'textBoxWithHeadline', 'TextBoxWithHeadline', 'comboBoxWithHeadline', 'ComboBoxWithHeadline',
           'Item', 'item']


def name_text(name):
    low = name.lower()
    if low in ('okbutton', 'buttonok', 'btnok', 'ok', 'okbtn'):
        return 'OK'
    if low in ('cancelbutton', 'buttoncancel', 'btncancel', 'cancel', 'cancelbtn'):
        return 'Cancel'
    s = name
    for a in AFFIXES:
        if s.startswith(a) and len(s) > len(a):
            s = s[len(a):]
            break
    for a in AFFIXES:
        if s.endswith(a) and len(s) > len(a):
            s = s[:-len(a)]
            break
    s = s.strip('_')
    if not s or s.isdigit():
        s = name
    s = s[0].upper() + s[1:]
    return re.sub(r'(?<=[a-z0-9])(?=[A-Z])', ' ', s)


# ---------------------------------------------------------------- one view

class Ctl:
    def __init__(self, name, typ):
        self.name, self.typ = name, typ
        self.kind = kind_of(typ) if typ else 'other'
        self.res = None          # resource name given to ApplyResources
        self.children = []       # (slot, name) slot: '' or 'Panel1'/'Panel2'
        self.props = {}          # properties the designer code sets directly
        self.text = None         # text the code gives it (for sizing)
        self.dynamic = False     # the code sets its text at run time from a value
        self.x = self.y = 0
        self.w = self.h = 0
        self.hidden = False      # the class's code hides it
        self.handled = False     # the designer code takes its clicks or paints it (a colour swatch)
        self.hint_dock = None


def find_init(text, pos):
    """The body of the InitializeComponent that holds text position pos."""
    m = None
    for m2 in re.finditer(r'void\s+InitializeComponent\s*\(\s*\)\s*\{', text[:pos]):
        m = m2
    if not m:
        return None
    i, depth = m.end(), 1
    while depth and i < len(text):
        c = text[i]
        if c == '{':
            depth += 1
        elif c == '}':
            depth -= 1
        elif c == '"':
            i += 1
            while i < len(text) and text[i] != '"':
                i += 2 if text[i] == '\\' else 1
        elif text.startswith('//', i):
            i = text.find('\n', i)
        i += 1
    return text[m.end():i - 1]


def expr_text(expr):
    """The string an expression gives, when it is a literal or a LanguageText constant."""
    expr = expr.strip()
    m = re.fullmatch(r'@?"((?:[^"\\]|\\.)*)"', expr)
    if m:
        return unescape_cs(m.group(1))
    m = re.fullmatch(r'(?:[\w.]*\.)?(\w+)\.(\w+)', expr)
    if m and 'LanguageText' in expr:
        return CONSTS.get(m.group(1) + '.' + m.group(2))
    return None


class View:
    def __init__(self, full, cls, path, body, class_text):
        self.full, self.cls, self.path = full, cls, path
        self.ctls = {'this': Ctl('this', None)}
        self.ribbon = cls in RIBBON_PANELS
        self.is_form = False
        b = re.sub(r'//[^\n]*', '', body)
        b = re.sub(r'\b(?:this|base)\.(?=\w)', '', b)
        b = re.sub(r'\(\s*\(\s*(?:[\w.]+\.)?ISupportInitialize\s*\)\s*(\w+)\s*\)', r'\1', b)
        b = re.sub(r'\(\s*(?:[\w.]+\.)?(?:object|Control|ToolStripItem|Component|ISupportInitialize)\s*\)\s*(?=\w)', '', b)
        rm = re.search(r'(\w+)\s*=\s*new\s+(?:[\w.]*\.)?ComponentResourceManager\b', b)
        rv = rm.group(1) if rm else 'resources'
        local = {}           # locals of the designer code that stand for a control or a split panel: name -> (control, slot)
        arrays = {}
        self.owned = set()
        colls = r'(Controls|TabPages|Items|DropDownItems|Columns)'

        def ref(n):
            if n in local:
                return local[n]
            return (n, '') if n in self.ctls else (None, '')

        def add(parent, slot, names, coll):
            if parent not in self.ctls:
                return
            for n in names:
                n = ref(n)[0]
                if n and n not in self.owned and n != parent:
                    self.owned.add(n)
                    self.ctls[parent].children.append((slot, n))
                    if coll not in ('Controls', 'TabPages') and self.ctls[n].kind not in ('item', 'column'):
                        self.ctls[n].kind = 'gridcolumn' if coll == 'Columns' else 'item'

        for st in b.split(';'):
            st = ' '.join(st.split())
            st = re.sub(r'^\{\s*|\s*\}$', '', st).strip()
            m = re.match(r'^(?:[\w.<>]+\s+)?(\w+)\s*=\s*new\s+([\w.]+)\s*\(', st)
            if m:
                if m.group(1) not in self.ctls and m.group(1) not in local:
                    self.ctls[m.group(1)] = Ctl(m.group(1), m.group(2))
                continue
            m = re.match(r'^(?:[\w.]+(?:\[\])?\s+)?(\w+)\s*=\s*new\s+[\w.]+\s*\[\s*\]\s*\{(.*)\}$', st)
            if m:
                arrays[m.group(1)] = re.findall(r'\w+', m.group(2))
                continue
            m = re.match(r'^(?:[\w.]+\s+)?(\w+)\s*=\s*(\w+)(?:\.(Panel[12]))?$', st)
            if m and ref(m.group(2))[0] and (m.group(1) not in self.ctls or m.group(1) in local):
                c, slot = ref(m.group(2))
                local[m.group(1)] = (c, m.group(3) or slot)
                continue
            m = re.match(r'^' + rv + r'\.ApplyResources\(\s*(\w+)\s*,\s*"([^"]+)"', st)
            if m:
                c, slot = ref(m.group(1))
                if c and not slot:
                    self.ctls[c].res = m.group(2)
                continue
            m = re.match(r'^(?:(\w+)(?:\.(Panel[12]))?\.)?' + colls + r'\.(Add|AddRange)\((.*)\)$', st)
            if m:
                parent, slot = ref(m.group(1)) if m.group(1) else ('this', '')
                slot = m.group(2) or slot
                arg = m.group(5)
                am = re.match(r'^new\s+[\w.]+\s*\[\s*\]\s*\{(.*)\}$', arg.strip())
                if am:
                    names = re.findall(r'\w+', am.group(1))
                elif arg.strip() in arrays:
                    names = arrays[arg.strip()]
                else:
                    names = [x.strip() for x in arg.split(',') if re.fullmatch(r'\w+', x.strip())]
                add(parent, slot, names, m.group(3))
                continue
            m = re.match(r'^(\w+)\.(?:Click|Paint)\s*\+=', st)
            if m and ref(m.group(1))[0]:
                self.ctls[ref(m.group(1))[0]].handled = True
                continue
            m = re.match(r'^(?:(\w+)\.)?(\w+)\s*=(?!=)\s*(.+)$', st)
            if m:
                c = ref(m.group(1))[0] if m.group(1) else 'this'
                if c and not (m.group(1) is None and (m.group(2) in self.ctls or m.group(2) in local)):
                    self.ctls[c].props[m.group(2)] = m.group(3).strip()
        for m in re.finditer(r'(?<![\w.])(?:this\.)?(\w+)\.Visible\s*=\s*false\s*;', class_text):
            if m.group(1) in self.ctls:
                self.ctls[m.group(1)].hidden = True
        self.hint = HINTS.get(full, {})
        for n, o in self.hint.get('orientation', {}).items():
            self.ctls[n].props['Orientation'] = 'Orientation.' + o
        for n, d in self.hint.get('dock', {}).items():
            self.ctls[n].props['Dock'] = 'DockStyle.' + d
            self.ctls[n].hint_dock = d
        # texts the rest of the class sets
        ct = re.sub(r'\bthis\.(?=\w)', '', class_text)
        for m in re.finditer(r'\b(\w+)\.(Text|ButtonText|Title|HeaderText)\s*=(?!=)\s*([^;]+);', ct):
            c = self.ctls.get(m.group(1))
            if c is None or m.start() in range(0, 0):
                continue
            t = expr_text(m.group(3))
            if t is not None:
                if c.text is None or len(t) > len(c.text):
                    c.text = t
            else:
                c.dynamic = True
        m = re.search(r'new\s+Size\(\s*(?:Application\.)?DpiHelper\.ToDevice\((\d+)\)\s*,\s*(?:Application\.)?DpiHelper\.ToDevice\((\d+)\)\s*\)', class_text)
        self.fixed = (int(m.group(1)), int(m.group(2))) if m and re.search(r'(?<![\w.])(?:this\.)?Size\s*=', class_text) else None
        root = self.ctls['this']
        root.kind = 'panel'
        root.res = '$this'
        self.rootbase = (re.search(r'\bclass\s+' + cls + r'\s*:\s*([\w.]+)', class_text) or [None, ''])[1]
        b0 = self.rootbase.split('.')[-1]
        self.is_form = self._derives_form(b0) or (b0 not in BASES and b0 not in KINDS and re.search(r'(Dialog|Form)$', cls) is not None)
        # a command's panel (ICommandChildPanel) stands in the ribbon's command tab: its controls go in columns of the ribbon's height
        self.cmdpanel = re.search(r'\bclass\s+' + cls + r'\s*:[^{]*\bICommandChildPanel\b', class_text) is not None

    @staticmethod
    def _derives_form(t):
        seen = set()
        t = t.split('.')[-1]
        while t and t not in seen:
            if t == 'Form':
                return True
            if t in ('UserControl', 'Control', 'Panel'):
                return False
            seen.add(t)
            t = BASES.get(t)
        return False

    @staticmethod
    def is_rule(c):
        """A rule line: a plain label the designer paints a dark colour and gives no text, clicks nor painting."""
        return (c.kind == 'label' and re.search(r'\b(ControlText|WindowText|ControlDark|Black)$', c.props.get('BackColor', '')) is not None
                and 'Text' not in c.props and 'BorderStyle' not in c.props and c.text is None and not c.dynamic and not c.handled)

    # ------------------------------------------------------------ texts

    def shown_text(self, c):
        """(text to write or None, text for sizing)."""
        p = c.props
        if self.is_rule(c):
            return None, ''
        if c.kind == 'cmdbutton':
            cmd = expr_text(p.get('Command', '""')) or ''
            if c.text:
                return None, c.text
            if cmd in COMMANDS:
                return None, COMMANDS[cmd]
            t = name_text(c.name)
            return t, t
        for key in ('Text', 'ButtonText', 'Title', 'HeaderText'):
            if key in p:
                t = expr_text(p[key])
                if t is not None:
                    return None, t
        if c.text is not None:
            return c.text, c.text
        t = name_text(c.name)
        return t, t

    # ------------------------------------------------------------ sizes

    def leaf_size(self, c, text):
        k = c.kind
        tw = text_width(text)
        lines = text_lines(text)
        p = c.props
        if self.is_rule(c):
            return 1, 1         # flow lays it across its parent (down a command tab's column)
        if k == 'label':
            if c.dynamic:
                tw = max(tw, 240)
            return tw + 8, max(20, lines * 16 + 4)
        if k == 'check':
            return tw + 28, max(22, lines * 16 + 6)
        if k == 'button':
            return max(80, tw + 20), max(26, lines * 16 + 10)
        if k in ('flatbutton', 'cmdbutton'):
            img = 0
            if p.get('ShowImage') == 'true':
                img = 40 if p.get('LargeImage') == 'true' else 22
            if p.get('ShowText') == 'false':
                return img + 8 if img else 26, 26
            return max(60, tw + img + 16), max(26, lines * 16 + 10)
        if k == 'icon':
            return 24, 24
        if k == 'headline':
            return max(240, tw + 140), 24
        if k == 'input':
            if p.get('Multiline') == 'true':
                return 320, 100
            return 160, 24
        if k == 'small':
            return 80, 24
        if k == 'big':
            return 360, 220
        if k == 'list':
            return 240, 160
        if k == 'picture':
            return 100, 100
        if k == 'track':
            return 160, 45
        if k == 'vscroll':
            return 17, 120
        sub = VIEW_SIZES.get(c.typ.split('.')[-1]) if c.typ else None
        if sub:
            return sub
        return 200, 100

    # ------------------------------------------------------------ layout

    def layout(self, c):
        """Places c's children and sets c.w, c.h (for containers); returns nothing."""
        k = c.kind
        kids = [self.ctls[n] for slot, n in c.children if self.ctls[n].kind not in ('none', 'item', 'column', 'gridcolumn')]
        if k == 'tabs':
            w = h = 0
            for p in kids:
                self.flow(p, 4, 4, 4)
                w, h = max(w, p.w), max(h, p.h)
            c.w, c.h = max(w, 200) + 12, max(h, 100) + 34
            return
        if k == 'split':
            panes = {}
            for slot, n in c.children:
                panes.setdefault(slot, []).append(self.ctls[n])
            sizes = {}
            for slot in ('Panel1', 'Panel2'):
                pc = Ctl(c.name + '.' + slot, None)
                pc.kind = 'panel'
                pc.children = [('', x.name) for x in panes.get(slot, [])]
                self.flow(pc, 4, 4, 4)
                sizes[slot] = (pc.w, pc.h)
            horizontal = 'Horizontal' in c.props.get('Orientation', '')
            w1, h1 = sizes['Panel1']
            w2, h2 = sizes['Panel2']
            if c.props.get('Panel1Collapsed') == 'true':
                w1 = h1 = 0
            if c.props.get('Panel2Collapsed') == 'true':
                w2 = h2 = 0
            if horizontal:
                c.w, c.h = max(w1, w2), h1 + h2 + 4
                c.split = h1
            else:
                c.w, c.h = w1 + w2 + 4, max(h1, h2)
                c.split = w1
            if not (w1 and w2) or (horizontal and not (h1 and h2)):
                c.split = None
            c.w, c.h = max(c.w, 40), max(c.h, 40)
            return
        sub = VIEW_SIZES.get(c.typ.split('.')[-1]) if c.typ else None
        sub = self.hint.get('size', {}).get(c.name, sub)
        if sub and not kids:
            c.w, c.h = sub
            return
        if kids or k in ('panel', 'group', 'page'):
            top = 22 if k == 'group' else 8
            self.flow(c, 8, top, 8)
            return
        # a leaf
        _, t = self.shown_text(c)
        c.w, c.h = self.leaf_size(c, t)

    def flow(self, c, left, top, pad):
        kids = [self.ctls[n] for slot, n in c.children if self.ctls[n].kind not in ('none', 'item', 'column', 'gridcolumn')]
        for k in kids:
            self.layout(k)
        if self.ribbon and c.name == 'this':
            x = 0
            shown = [k for k in kids if not k.hidden]
            if self.fixed:      # the constructor gives the panel its size: the buttons it shows share its width
                for k in kids:
                    k.w = min(k.w, self.fixed[0] // max(1, len(shown)))
            for k in kids:
                k.h = 66
                k.x, k.y = x, 0
                if not k.hidden:
                    x += k.w
            c.w, c.h = max(x, 24), 66
            return
        docked = [k for k in kids if 'DockStyle.' in k.props.get('Dock', '') and 'None' not in k.props.get('Dock', '')]
        for k in docked:
            if k.kind == 'strip':
                top += 26
        flowing = [k for k in kids if k not in docked and k.kind != 'strip']
        bottom = []
        if c.name == 'this' and self.is_form:
            bottom = [k for k in flowing if k.kind in ('button',) and re.search(r'(?i)ok|cancel|close|apply|yes|no\b|閉じる', k.name)]
            flowing = [k for k in flowing if k not in bottom]
        rows = self.hint.get('rows', {}).get(c.name)
        if rows:
            y = top
            maxw = left
            for row in rows:
                x, rowh = left, 0
                for n in row:
                    k = self.ctls[n]
                    k.x, k.y = x, y
                    x += k.w + 4
                    rowh = max(rowh, k.h)
                maxw = max(maxw, x - 4)
                y += rowh + 2
            c.w, c.h = maxw + pad, y - 2 + pad
            self.stretch_rules(c, kids, left, pad)
            return
        x, y = left, top
        rowh = 0
        maxw, maxh = left, top
        columns = self.cmdpanel and c.name == 'this'
        if columns:
            for k in flowing:
                if not k.children:          # a grid or list keeps to the tab's height; a container keeps its own
                    k.h = min(k.h, RIBBON_HEIGHT - top)
                if self.is_rule(k):         # a rule parts the tab's columns: it stands down one of its own
                    k.h = RIBBON_HEIGHT - top
        colx = left
        prev = None
        tallest = 0
        for k in flowing:
            same_row = prev is not None and not self.is_rule(prev) and (
                (prev.kind == 'label' and k.kind != 'label' and prev.x + prev.w + 4 + k.w <= colx + 640) or
                (prev.kind in ('icon', 'flatbutton', 'button', 'cmdbutton') and k.kind in ('icon', 'flatbutton', 'button', 'cmdbutton')
                 and prev.x + prev.w + 4 + k.w <= colx + 520))
            if same_row:
                k.x, k.y = prev.x + prev.w + 4, prev.y
                rowh = max(rowh, k.h)
            else:
                y = y + rowh + (4 if prev else 0)
                if prev is not None and (columns and y + k.h > RIBBON_HEIGHT or
                                         not columns and self.is_form and y + k.h > max(560, tallest + top + 60)):
                    colx = maxw + 12
                    y = top
                k.x, k.y = colx, y
                rowh = k.h
            maxw = max(maxw, k.x + k.w)
            maxh = max(maxh, k.y + k.h)
            tallest = max(tallest, k.h)
            prev = k
        if bottom:
            y = maxh + 10
            total = sum(b.w for b in bottom) + 6 * (len(bottom) - 1)
            x = max(left, maxw - total)
            for b in bottom:
                b.x, b.y = x, y
                x += b.w + 6
            maxw = max(maxw, x - 6)
            maxh = y + max(b.h for b in bottom)
        if docked and not flowing and not bottom:
            for k in docked:
                k.x = k.y = 0
            c.w, c.h = max(k.w for k in docked), sum(k.h for k in docked)
            return
        for k in docked:
            if k.kind != 'strip':
                maxw, maxh = max(maxw, k.w + left), max(maxh, k.h + top)
        c.w, c.h = maxw + pad, maxh + pad
        self.stretch_rules(c, flowing, left, pad)
        if not flowing and not bottom and not docked:
            c.w, c.h = (200, 100) if c.name != 'this' else (200, 100)
            if c.kind == 'page':
                c.w, c.h = 200, 100

    def stretch_rules(self, c, kids, left, pad):
        """Lays each one-pixel-high rule across its parent, inside the parent's padding."""
        for k in kids:
            if self.is_rule(k) and k.h == 1:
                k.x, k.w = left, max(1, c.w - left - pad)

    # ------------------------------------------------------------ output

    def entries(self):
        root = self.ctls['this']
        self.flow(root, 8, 8, 8) if not self.ribbon else self.flow(root, 0, 0, 0)
        out = []
        placed = set()

        def walk(c, parent_kind):
            for slot, n in c.children:
                k = self.ctls[n]
                if n in placed:
                    continue
                placed.add(n)
                emit(k, c)
                walk(k, k.kind)

        def emit(k, parent):
            if not k.res:
                return
            r = k.res
            text, _ = self.shown_text(k)
            if k.kind in ('none',):
                return
            if k.kind == 'item':
                if text is not None and 'Separator' not in (k.typ or ''):
                    out.append((r + '.Text', 'str', text))
                return
            if k.kind == 'column':
                if text is not None:
                    out.append((r + '.Text', 'str', text))
                out.append((r + '.Width', 'int', str(max(80, text_width(text or '') + 16))))
                return
            if k.kind == 'gridcolumn':
                if text is not None:
                    out.append((r + '.HeaderText', 'str', text))
                return
            if k.kind != 'page':
                out.append((r + '.Location', 'point', '%d, %d' % (k.x, k.y)))
                out.append((r + '.Size', 'size', '%d, %d' % (k.w, k.h)))
            if k.hint_dock:
                out.append((r + '.Dock', 'dock', k.hint_dock))
            if k.name in self.hint.get('orientation', {}):
                out.append((r + '.Orientation', 'orientation', self.hint['orientation'][k.name]))
            if k.kind == 'split' and getattr(k, 'split', None):
                out.append((r + '.SplitterDistance', 'int', str(k.split)))
            if text is not None:
                if k.kind in ('label', 'check', 'button', 'group', 'page'):
                    out.append((r + '.Text', 'str', text))
                elif k.kind in ('flatbutton', 'cmdbutton'):
                    out.append((r + '.ButtonText', 'str', text))
                elif k.kind == 'headline':
                    out.append((r + '.Title', 'str', text))

        walk(root, 'panel')
        # items and columns that hang from non-control owners (menus, strips)
        for n, c in self.ctls.items():
            if n not in placed and n != 'this' and c.res and c.kind in ('item', 'column', 'gridcolumn'):
                placed.add(n)
                emit(c, None)
        if self.is_form:
            out.append(('$this.ClientSize', 'size', '%d, %d' % (root.w, root.h)))
            if self.hint.get('minimum'):
                out.append(('$this.MinimumSize', 'size', '%d, %d' % (root.w + TOOL_FRAME[0], root.h + TOOL_FRAME[1])))
            t = None
            if 'Text' not in root.props:
                t = name_text(self.cls)
                for suffix in (' Dialog', ' Form'):
                    if t.endswith(suffix) and len(t) > len(suffix):
                        t = t[:-len(suffix)]
                out.append(('$this.Text', 'str', t))
        else:
            out.append(('$this.Size', 'size', '%d, %d' % (root.w, root.h)))
        return out


VIEW_SIZES = {}

# Views whose code expects one arrangement: rows of a container (top to bottom, each left to right) and docks.
RIBBON_HEIGHT = 80     # the command tab's panels: their controls' bottom edge at most, before the bottom pad
TOOL_FRAME = (6, 22)   # a tool window's frame under Mono: 3-pixel borders and a 16-pixel caption

HINTS = {
    # The constructor hides createViewportButton and moves the five buttons right of it left by its width.
    'ValleLia.Drawing.ViewportPanel': {
        'rows': {'panel': [['opacityButton', 'showEntitiesButton', 'cgButton', 'lockButton', 'autoHiddenLineButton', 'orbitButton',
                            'createViewportButton', 'printButton', 'captureButton', 'entityAddShowButton', 'entityRemoveButton', 'copyButton'],
                           ['label1']]},
    },
    # The code shows a command's panel right below lineLabel and sizes the window as its MinimumSize (the window's size
    # without the panel) plus the panel's height.
    'ValleLia.Commands.ContextForm': {
        'minimum': True,
        'rows': {'this': [['miniTitle', 'closeButton'], ['lineLabel2'], ['backButton', 'endButton', 'enterButton'], ['lineLabel']]},
    },
    # The pages (setting panels) are docked into pagePanel*, under their title; the code centres the sharing path
    # label in the page split's upper panel.
    'ValleLia.Forms.LocalSettingsDialog': {
        'orientation': {'splitContainerGeneralPage': 'Horizontal', 'splitContainerInitDrawingPage': 'Horizontal'},
        'size': {'pagePanelGeneral': (520, 420), 'pagePanelInitDrawing': (520, 420)},
        'rows': {'panelGeneral': [['titleLabelGeneral'], ['pagePanelGeneral']],
                 'borderPanel': [['titleLabelInitDrawing'], ['pagePanelInitDrawing']]},
    },
    # The code hides the licence, serial and activation rows, moves the version and build rows up by one row,
    # shrinks panel1 by those three rows and sets the window's height to the splash image's plus panel1's.
    'ValleLia.VersionDialog': {
        'dock': {'panel1': 'Bottom'},
        'rows': {'panel1': [['homeLabel', 'homeLinkLabel', 'closeButton'], ['docLabel', 'docLinkLabel'], ['rightLinkLabel'],
                            ['label1'], ['label2'], ['licenseLabel', 'licenseTextLabel'], ['versionLabel', 'versionTextLabel'],
                            ['buildLabel', 'buildTextLabel'], ['serialLabel', 'serialTextLabel'],
                            ['activationLabel', 'activationTextLabel', 'buttonActivation']]},
    },
}

HEAD = '''<?xml version="1.0" encoding="utf-8"?>
<!-- Layout of %s, made by tools/make_view_resx.py from its InitializeComponent. -->
<root>
  <resheader name="resmimetype">
    <value>text/microsoft-resx</value>
  </resheader>
  <resheader name="version">
    <value>2.0</value>
  </resheader>
  <resheader name="reader">
    <value>System.Resources.ResXResourceReader, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value>
  </resheader>
  <resheader name="writer">
    <value>System.Resources.ResXResourceWriter, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value>
  </resheader>
  <assembly alias="System.Windows.Forms" name="System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" />
  <assembly alias="System.Drawing" name="System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a" />
'''
TYPES = {
    'point': ' type="System.Drawing.Point, System.Drawing"',
    'size': ' type="System.Drawing.Size, System.Drawing"',
    'int': ' type="System.Int32, mscorlib"',
    'dock': ' type="System.Windows.Forms.DockStyle, System.Windows.Forms"',
    'orientation': ' type="System.Windows.Forms.Orientation, System.Windows.Forms"',
    'str': ' xml:space="preserve"',
}


def resx_text(view, entries):
    s = [HEAD % view.full]
    for name, typ, val in entries:
        s.append('  <data name="%s"%s>\n    <value>%s</value>\n  </data>\n' % (su.escape(name, {'"': '&quot;'}), TYPES[typ], su.escape(val)))
    s.append('</root>\n')
    return ''.join(s)

# ---------------------------------------------------------------- views of a part


def namespace_at(text, pos):
    ns = None
    for m in re.finditer(r'\bnamespace\s+([\w.]+)', text[:pos]):
        ns = m.group(1)
    return ns


def find_view(pdir, files, full):
    ns, cls = full.rsplit('.', 1)
    best = None
    for f in files:
        t = FILE_TEXT[f]
        m = re.search(r'ComponentResourceManager\s*\(\s*typeof\s*\(\s*(?:[\w.]*\.)?' + cls + r'\s*\)\s*\)', t)
        if not m:
            continue
        body = find_init(t, m.start())
        if body is None or 'ComponentResourceManager' not in body:
            continue
        fns = namespace_at(t, m.start())
        cands = [fns] if fns else []
        if fns == ns or (fns and ns.endswith('.' + fns.split('.')[-1]) and ns.startswith(fns.split('.')[0])):
            return f, body
        if best is None:
            best = (f, body)
    return best


def class_text(files, cls, path):
    """The text of every file of the part that declares class cls (for the code that sets texts)."""
    out = []
    for f in files:
        t = FILE_TEXT[f]
        if re.search(r'\bclass\s+' + cls + r'\b', t) or f == path:
            out.append(t)
    return '\n'.join(out)


FILE_TEXT = {}


def csproj_of(pdir):
    for f in sorted(os.listdir(os.path.join(ROOT, pdir))):
        if f.endswith('.csproj'):
            return os.path.join(ROOT, pdir, f)


def do_part(num):
    pdir = part_dir(num)
    proj = csproj_of(pdir)
    ptext = read(proj)
    files = cs_files(pdir)
    for f in files:
        FILE_TEXT[f] = read(f).replace('global::', '')
    empty = re.findall(r'<EmptyView Include="([^"]+)" />', ptext)
    made = re.findall(r'<EmbeddedResource Update="[^"]+" LogicalName="([^"]+)\.resources" /><!-- view layout -->', ptext)
    done, skipped = [], []
    views = []
    # views the project does not list at all: a class whose InitializeComponent reads its own resource set, with no
    # .resx of its own in the part
    removed = set(os.path.normpath(os.path.join(ROOT, pdir, x.replace('\\', '/'))) for x in re.findall(r'<Compile Remove="([^"]+)"', ptext))
    own = set()
    for base, _, fs in os.walk(os.path.join(ROOT, pdir)):
        for x in fs:
            if x.endswith('.resx') and 'made by tools/make_view_resx.py' not in read(os.path.join(base, x))[:400]:
                own.add(x[:-5])
    for f in files:
        if f in removed:
            continue
        t = FILE_TEXT[f]
        for m in re.finditer(r'ComponentResourceManager\s*\(\s*typeof\s*\(\s*(\w+)\s*\)\s*\)', t):
            cls = m.group(1)
            ns = namespace_at(t, m.start())
            if not ns or cls in own or not re.search(r'\bclass\s+' + cls + r'\b', t):
                continue
            full = ns + '.' + cls
            if full not in empty and full not in made:
                made.append(full)
    for full in empty + made:
        fv = find_view(pdir, files, full)
        if not fv:
            skipped.append(full)
            continue
        path, body = fv
        cls = full.rsplit('.', 1)[1]
        views.append(View(full, cls, path, body, class_text(files, cls, path)))
    # views used inside other views take their own size: lay out those first
    for v in views:
        root = v.ctls['this']
        v.entries_cache = None
    for _ in range(3):      # views used inside other views take the size of their own layout
        for v in views:
            v.entries_cache = v.entries()
            VIEW_SIZES[v.cls] = (v.ctls['this'].w, v.ctls['this'].h)
    used = {}
    for v in views:
        d = os.path.dirname(v.path)
        out = os.path.join(d, v.cls + '.resx')
        if out in used:
            out = os.path.join(d, v.full.replace('.', '_') + '.resx')
        used[out] = v
        with open(out, 'w', encoding='utf-8', newline='\n') as f:
            f.write(resx_text(v, v.entries_cache))
        done.append((v.full, os.path.relpath(out, os.path.join(ROOT, pdir)).replace('/', '\\')))
    # the project: EmptyView lines out, EmbeddedResource lines in
    lines = []
    for full, rel in done:
        lines.append('    <EmbeddedResource Update="%s" LogicalName="%s.resources" /><!-- view layout -->' % (rel, full))
    t = re.sub(r'[ \t]*<EmbeddedResource Update="[^"]+" LogicalName="[^"]+\.resources" /><!-- view layout -->\n', '', ptext)
    for full, _ in done:
        t = t.replace('    <EmptyView Include="%s" />\n' % full, '')
    block = ('  <!-- Designer views whose .resx tools/make_view_resx.py made from their InitializeComponent. -->\n'
             '  <ItemGroup>\n' + '\n'.join(lines) + '\n  </ItemGroup>\n')
    t = re.sub(r'  <!-- Designer views whose \.resx tools/make_view_resx\.py made[^\n]*\n  <ItemGroup>\n  </ItemGroup>\n', '', t)
    t = re.sub(r'  <!-- Designer views whose[^\n]*\(see Directory\.Build\.targets\)\. -->\n  <ItemGroup>\n  </ItemGroup>\n', '', t)
    if lines:
        t = t.replace('</Project>', block + '</Project>')
    if 'GenerateResourceUsePreserializedResources' not in t:
        t = t.replace('  </PropertyGroup>', '    <!-- The views\' .resx hold their layout (sizes, points), which the SDK embeds only pre-serialized. -->\n'
                      '    <GenerateResourceUsePreserializedResources>true</GenerateResourceUsePreserializedResources>\n  </PropertyGroup>', 1)
    if 'System.Resources.Extensions' not in t:
        t = t.replace('  <ItemGroup>\n', '  <ItemGroup>\n    <PackageReference Include="System.Resources.Extensions" Version="8.0.0" />\n', 1)
    with open(proj, 'w', encoding='utf-8', newline='\n') as f:
        f.write(t)
    print('%s: %d views made, %d kept empty%s' % (pdir, len(done), len(skipped), (': ' + ' '.join(skipped)) if skipped else ''))


VIEW_NAMES = set()


def main():
    parts = sys.argv[1:]
    if not parts:
        parts = sorted(d[:3] for d in os.listdir(ROOT) if re.match(r'\d\d\d_', d)
                       and csproj_of(d) and ('<EmptyView' in read(csproj_of(d)) or '<!-- view layout -->' in read(csproj_of(d))))
    index_classes()
    index_texts()
    for num in parts:
        pdir = part_dir(num)
        for full in re.findall(r'(?:EmptyView Include|LogicalName)="([\w.]+?)(?:\.resources)?"', read(csproj_of(pdir))):
            VIEW_NAMES.add(full.rsplit('.', 1)[1])
    for num in parts + parts:       # twice: views of one part used in another take their size from the first round
        do_part(num)


if __name__ == '__main__':
    main()
