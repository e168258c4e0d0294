// The debug window's (WCI=IWDTT) client functions, in their plainest form.
function gf(frames, name) {
  for (var i = 0; i < frames.length; i++) if (frames[i].name == name) return frames[i];
  return null;
}
function dtturl(evn) {
  return document.location.href.replace(/([?&])WCE=[^&]*/, "$1WCE=" + encodeURIComponent(evn));
}
// request list (frame ItemList): open a request in the Detail frame, reload the list
function showreq(id) { var d = gf(window.parent.frames, 'Detail'); if (d) d.location.href = dtturl(id); }
function refreshreqlist() { document.location.reload(); }
function showprof() { refreshreqlist(); }
// request caption (frame ReqTop): reload the request's items
function refreshdetails() { var r = gf(window.parent.frames, 'ReqRef'); if (r) r.location.reload(); }
function rotateView() { document.location.href = dtturl('ROTATE' + document.location.href.replace(/.*WCE=REQTOP/, '').replace(/&.*/, '')); }
// items (frame ReqRef): notes (id itN) and blocks (id blkN with toggle tblkN)
function byPrefix(p) {
  var r = [], all = document.getElementsByTagName('div');
  for (var i = 0; i < all.length; i++) if (all[i].id.indexOf(p) == 0) r.push(all[i]);
  return r;
}
function dt(id) { var n = document.getElementById(id); if (n) n.style.display = (n.style.display == 'block' ? 'none' : 'block'); }
function de(id) {
  var b = document.getElementById(id), t = document.getElementById('t' + id);
  if (!b) return;
  b.style.display = (b.style.display == 'none' ? 'block' : 'none');
  if (t) t.src = 'dttimg/' + (b.style.display == 'none' ? 'exp.gif' : 'cmp.gif');
}
function items() { var r = gf(window.parent.frames, 'ReqRef'); return r ? r.document : document; }
function showall(disp) {
  var d = items(), all = d.getElementsByTagName('div');
  for (var i = 0; i < all.length; i++) if (all[i].className == 'ItemNote') all[i].style.display = disp;
}
function expall(open) {
  var d = items(), all = d.getElementsByTagName('div');
  for (var i = 0; i < all.length; i++) if (all[i].id.indexOf('blk') == 0) all[i].style.display = open ? 'block' : 'none';
}
var finditpos = {};
function findit(name) {
  var d = items(), l = d.getElementsByName(name);
  if (l.length == 0) return;
  var i = ((finditpos[name] === undefined ? -1 : finditpos[name]) + 1) % l.length;
  finditpos[name] = i;
  l[i].scrollIntoView();
}
