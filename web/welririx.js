/* The client of the framework's pages: it posts a rule with the values of the page's controls
   and applies the commands that the server answers. */
var wx = (function () {
    var options = {}, lastEdit = null;

    function each(list, f) { Array.prototype.forEach.call(list, f); }
    function enc(s) { return encodeURIComponent(s == null ? '' : s); }
    function esc(s) {
        return String(s == null ? '' : s).replace(/&/g, '&amp;').replace(/</g, '&lt;').replace(/>/g, '&gt;').replace(/"/g, '&quot;');
    }
    function attr(name, value) { return value == null ? '' : ' ' + name + '="' + esc(value) + '"'; }
    function data(el, name) { return el.getAttribute('data-' + name) || ''; }
    function form() { return document.forms[0]; }

    // The element whose id is id, else the first whose id ends with it.
    function find(id) {
        var el = document.getElementById(id), all = document.querySelectorAll('[id]');
        for (var i = 0; !el && i < all.length; i++)
            if (all[i].id.slice(-id.length) === id) el = all[i];
        return el;
    }

    // The applet of a control: the nearest swapped view's, else the form's.
    function applet(el) {
        var f = (el && el.closest('[data-apid]')) || form(), q = new URLSearchParams(location.search);
        return {
            apid: (f && f.getAttribute('data-apid')) || q.get('apid') || options.apid || '',
            monk: (f && f.getAttribute('data-monk')) || q.get('monk') || options.monk || ''
        };
    }

    // One ITEM a control; a range holds its two boxes, a grid its state.
    function item(el) {
        var kind = data(el, 'kind'), x = '<ITEM' + attr('name', el.id) + attr('monk', data(el, 'monk')) + attr('dest', data(el, 'dest')) + attr('kind', kind);
        if (kind === 'edit')
            return x + attr('fmt', data(el, 'fmt')) + (data(el, 'keep') ? ' keep="1"' : '') + '>' + esc(el.value) + '</ITEM>';
        if (kind === 'check')
            return x + '>' + el.checked + '</ITEM>';
        if (kind === 'grid')
            return x + '>' + gridXml(el) + '</ITEM>';
        if (kind === 'range') {
            x += attr('from', data(el, 'from')) + attr('to', data(el, 'to')) + '>';
            each(el.querySelectorAll('[data-kind=edit]'), function (b) {
                x += '<BOX' + attr('name', b.id) + attr('monk', data(b, 'monk')) + attr('dest', data(b, 'dest')) + attr('fmt', data(b, 'fmt')) + '>' + esc(b.value) + '</BOX>';
            });
            return x + '</ITEM>';
        }
        return x + '>' + esc(el.value) + '</ITEM>';
    }

    function values() {
        var f = form(), x = '';
        each(document.querySelectorAll('[data-kind]'), function (el) {
            if (!el.parentNode.closest('[data-kind=range]')) x += item(el);
        });
        return '<DATA><COMP' + attr('id', f ? f.id : '') + '>' + x + '</COMP></DATA>';
    }

    function row(kind, cells) {
        return '<ROW kind="' + kind + '">' + cells.map(function (v) { return '<C>' + esc(v) + '</C>'; }).join('') + '</ROW>';
    }

    function gridXml(g) {
        var s = g.wx, x = '<GRID' + attr('bind', s.bind) + attr('primary', s.primary) + attr('asc', s.asc) + attr('size', s.size) + '>';
        s.columns.forEach(function (c) {
            x += '<COL' + attr('id', c.id) + attr('monk', c.monk) + attr('bind', c.bind) + attr('type', c.type) + attr('name', c.name) + attr('hide', c.hide) + attr('upd', c.upd) + '/>';
        });
        s.sort.forEach(function (n) { x += '<SORT>' + esc(n) + '</SORT>'; });
        (g.picked || []).forEach(function (i) { x += row('sel', s.rows[i]); });
        (g.added || []).forEach(function (r) { x += row('add', r); });
        (g.updated || []).forEach(function (r) { x += row('upd', r); });
        (g.deleted || []).forEach(function (k) { x += '<DEL>' + esc(k) + '</DEL>'; });
        return x + '</GRID>';
    }

    // Posts a rule to this page with the values of every control; source is the control's id.
    function post(rule, source) {
        var a = applet(document.getElementById(source)), r = new XMLHttpRequest(),
            body = '__rule=' + enc(rule) + '&__sorc=' + enc(source) + '&__apid=' + enc(a.apid) + '&__monk=' + enc(a.monk) + '&__data=' + enc(values());
        each(document.querySelectorAll('[data-kind=grid]'), function (g) { g.added = g.updated = g.deleted = null; });
        r.open('POST', location.href);
        r.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
        r.onload = function () {
            var answer;
            try { answer = JSON.parse(r.responseText); } catch (e) { alert('The server failed (' + r.status + ').'); return; }
            apply(answer.commands);
        };
        r.send(body);
    }

    function apply(commands) {
        (commands || []).forEach(function (c) {
            var el = c.id == null ? null : find(c.id);
            if (c.cmd === 'value' && el) {
                if (el.type === 'checkbox') el.checked = /^(true|y|1)$/i.test(c.value);
                else el.value = c.value == null ? '' : c.value;
            }
            else if (c.cmd === 'attr' && el) el.setAttribute(c.name, c.value);
            else if (c.cmd === 'focus' && el) el.focus();
            else if (c.cmd === 'grid' && el) load(el, c.state);
            else if (c.cmd === 'swap' && el) {
                el.innerHTML = c.html;
                el.setAttribute('data-apid', c.apid);
                el.setAttribute('data-monk', c.monk);
                bind(el);
            }
            else if (c.cmd === 'open') window.open(c.url, '_blank', 'width=' + c.width + ',height=' + c.height);
            else if (c.cmd === 'go') location.href = c.url;
            else if (c.cmd === 'close') {
                if (window.opener && window.opener.wx) { window.opener.wx.apply(c.commands); window.close(); }
                else location.href = c.url;
            }
            else if (c.cmd === 'message') alert((c.title ? c.title + '\n\n' : '') + c.text);
        });
    }

    // A grid keeps its state (g.wx), the selected rows (g.picked, the last g.sel), the page and the row being edited.
    function load(g, state) {
        if (!state.rows) state.rows = g.wx ? g.wx.rows : [];
        g.wx = state;
        g.sel = -1;
        g.picked = [];
        g.page = 0;
        g.edit = null;
        draw(g);
    }

    function button(act, label) { return '<button type="button" data-act="' + act + '">' + label + '</button>'; }

    function draw(g) {
        var s = g.wx, size = s.size || s.rows.length || 1, pages = Math.max(1, Math.ceil(s.rows.length / size)), h = '', shown = [];
        g.page = Math.min(g.page, pages - 1);
        if (data(g, 'title')) h += '<div class="wx-title">' + esc(data(g, 'title')) + '</div>';
        h += '<div class="wx-bar">';
        if (g.edit) h += button('save', 'Save') + button('cancel', 'Cancel');
        else h += (data(g, 'add') ? button('add', 'Add') : '') + (data(g, 'edit') ? button('edit', 'Edit') : '') + (data(g, 'del') ? button('del', 'Delete') : '');
        if (pages > 1) h += button('prev', '&lt;') + ' ' + (g.page + 1) + ' / ' + pages + ' ' + button('next', '&gt;');
        h += '</div><table><tr>';
        s.columns.forEach(function (c, j) {
            if (!c.hide) h += '<th data-col="' + j + '">' + esc(c.name) + (s.sort[0] === c.id ? (s.asc ? ' &#9650;' : ' &#9660;') : '') + '</th>';
        });
        for (var i = g.page * size; i < Math.min(s.rows.length, (g.page + 1) * size); i++) shown.push(i);
        if (g.edit && g.edit.row < 0) shown.push(-1);
        shown.forEach(function (i) {
            var r = i < 0 ? [] : s.rows[i], editing = g.edit && g.edit.row === i;
            h += '<tr data-row="' + i + '"' + (g.picked.indexOf(i) < 0 ? '' : ' style="background:#cde"') + '>';
            s.columns.forEach(function (c, j) {
                if (!c.hide) h += '<td>' + (editing && (i < 0 || c.upd) ? '<input data-cell="' + j + '"' + attr('value', r[j]) + '>'
                    : esc(r[j] === true ? 'Yes' : r[j] === false ? 'No' : r[j])) + '</td>';
            });
            h += '</tr>';
        });
        g.innerHTML = h + '</table>';
        fit(g);
    }

    // A grid that follows the bottom edge reaches down to the window's bottom (above a fixed bar).
    function fit(g) {
        if (!data(g, 'bottom')) return;
        var nav = document.querySelector('.wx-nav'), below = nav && getComputedStyle(nav).position === 'fixed' ? nav.offsetHeight : 0;
        g.style.height = Math.max(80, innerHeight - g.getBoundingClientRect().top - below - 8) + 'px';
    }

    function act(g, a) {
        var s = g.wx, r;
        if (a === 'prev' || a === 'next') { g.page = Math.max(0, g.page + (a === 'next' ? 1 : -1)); draw(g); }
        else if (a === 'add' || (a === 'edit' && g.sel >= 0)) { g.edit = { row: a === 'add' ? -1 : g.sel }; draw(g); }
        else if (a === 'cancel') { g.edit = null; draw(g); }
        else if (a === 'del' && g.sel >= 0 && confirm('Delete the selected row?')) {
            g.deleted = [s.rows[g.sel][s.columns.map(function (c) { return c.id; }).indexOf(s.primary)]];
            post(data(g, 'del'), g.id);
        }
        else if (a === 'save') {
            r = g.edit.row < 0 ? s.columns.map(function () { return ''; }) : s.rows[g.edit.row].slice();
            each(g.querySelectorAll('[data-cell]'), function (input) { r[input.getAttribute('data-cell')] = input.value; });
            if (g.edit.row < 0) g.added = [r]; else g.updated = [r];
            post(data(g, g.edit.row < 0 ? 'add' : 'edit'), g.id);
            g.edit = null;
            draw(g);
        }
    }

    // Selects row i; Ctrl adds or removes it where the grid takes several (its MultiSelect).
    // The rows are marked without drawing the grid again, so that a double-click stays on them.
    function pick(g, i, add) {
        var picked = add && /^true$/i.test(g.getAttribute('multiselect') || '') ? (g.picked || []) : [];
        g.picked = picked.indexOf(i) < 0 ? picked.concat([i]) : picked.filter(function (r) { return r !== i; });
        g.sel = i;
        each(g.querySelectorAll('tr[data-row]'), function (r) { r.style.background = g.picked.indexOf(+r.getAttribute('data-row')) < 0 ? '' : '#cde'; });
    }

    function grid(g) {
        load(g, JSON.parse(data(g, 'state')));
        g.onclick = function (e) {
            var t = e.target, th = t.closest('th'), tr = t.closest('tr[data-row]'), s = g.wx, id;
            if (t.getAttribute('data-act')) act(g, t.getAttribute('data-act'));
            else if (g.edit) return;
            else if (th && data(g, 'sort')) {
                id = s.columns[th.getAttribute('data-col')].id;
                s.asc = s.sort[0] === id ? !s.asc : true;
                s.sort = [id];
                post('PerformSearch', g.id);
            }
            else if (tr) pick(g, +tr.getAttribute('data-row'), e.ctrlKey);
        };
        g.ondblclick = function (e) {
            var tr = e.target.closest('tr[data-row]');
            if (tr && data(g, 'dbl') && !g.edit) { pick(g, +tr.getAttribute('data-row'), false); post(data(g, 'dbl'), g.id); }
        };
    }

    function click(b) {
        var type = data(b, 'type');
        if (type === 'PRINT') window.print();
        else if (type === 'Wildcard') { if (lastEdit) { lastEdit.value += '%'; lastEdit.focus(); } }
        else if (data(b, 'rule')) post(data(b, 'rule'), b.id);
    }

    // The system search of a foreign key, with the box's value and this page's applet.
    function popup(b) {
        var box = document.getElementById(data(b, 'for')), a = applet(b);
        window.open(data(b, 'popup') + '&cVal=' + enc(box.value) + '&prap=' + enc(a.apid) + '&parm=' + enc(a.monk), '_blank', 'width=600,height=450');
    }

    function bind(root) {
        each(root.querySelectorAll('button[data-type]'), function (b) { b.onclick = function () { click(b); }; });
        each(root.querySelectorAll('button[data-popup]'), function (b) { b.onclick = function () { popup(b); }; });
        each(root.querySelectorAll('[data-kind=edit]'), function (e) { e.onfocus = function () { lastEdit = e; }; });
        each(root.querySelectorAll('[data-kind=grid]'), grid);
    }

    function init(o) {
        options = o || {};
        if (form()) form().onsubmit = function () { return false; };
        bind(document);
        window.addEventListener('resize', function () { each(document.querySelectorAll('[data-kind=grid]'), fit); });
        apply(options.commands);
    }

    return { init: init, apply: apply };
})();
